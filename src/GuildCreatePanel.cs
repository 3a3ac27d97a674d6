/*
 * Tab panel for creating a guild: the player enters a name and description and picks a join type,
 * and the create button sends the request through a TinyMessageMenu overlay. The player's level is
 * checked against the codex minimum both when the panel is drawn and again when create is pressed.
 * On success the window closes and a GuildPlayerMenu opens once it has closed. On failure the
 * server message is shown in an alert.
 */
using UnityEngine;
using System.Collections.Generic;
using Client;
using Client.Data.Codex;
using Client.Data;

public class GuildCreatePanel : TabPanel
{
    public InputElement typeLeftButton;
    public InputElement typeRightButton;
    public tk2dTextMesh typeLabel;
    public InputElement createButton;
    public GeekSprite9Slice createButton9Slice;

    public TextInputElement nameInputText;
    public TextInputElement descriptionInputText;
    public GameObject mainContent;

    public tk2dTextMesh errorLabel;

    /// <summary>
    /// Reset to OPEN by Init and toggled by either arrow button.
    /// </summary>
    private Alliance.RegistrationType curRegType;

    void OnEnable()
    {
        createButton.inputAction += HandleinputAction;
        typeLeftButton.inputAction += HandleinputAction;
        typeRightButton.inputAction += HandleinputAction;
    }

    void OnDisable()
    {
        createButton.inputAction -= HandleinputAction;
        typeLeftButton.inputAction -= HandleinputAction;
        typeRightButton.inputAction -= HandleinputAction;
    }


    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        if (action == InputElement.InputAction.DOWN)
        {
            if (element == createButton)
            {
                var status = Client.ClientManager.client.userData.resources.xpStatus;
                // Refresh hides the form only when it runs, so this press-time check is the one
                // that stops the request and shows the level alert instead.
                if (status.currentLevel.id < CodexGeneral.instance.minGuildLevel)
                {
                    WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams
                    {
                        title = "NOT YET",
                        message = "You need to be a Level " + CodexGeneral.instance.minGuildLevel + " Hero before you can create a Guild!",
                        but1Text = "OK"
                    });
                }
                else
                {
                    CreateGuild(nameInputText.GetText(), descriptionInputText.GetText());
                }
            }
            else if (element == typeLeftButton)
            {
                // Both arrows call the same toggle, so with the two handled types left and right
                // have the same effect.
                ChangeRegType();
            }
            else if (element == typeRightButton)
            {
                ChangeRegType();
            }
        }
    }

    /// <summary>
    /// Switches OPEN to INVITE and back; any other value is left unchanged, though the label is
    /// still redrawn.
    /// </summary>
    private void ChangeRegType()
    {
        if (curRegType == Alliance.RegistrationType.OPEN)
        {
            curRegType = Alliance.RegistrationType.INVITE;
        }
        else if (curRegType == Alliance.RegistrationType.INVITE)
        {
            curRegType = Alliance.RegistrationType.OPEN;
        }

        Refresh();
    }

    private void CreateGuild(string nameText, string descriptionText)
    {
        List<FreezerRequest> requests = new List<FreezerRequest>();

        requests.Add(new CreateAllianceRequest(nameText, descriptionText, curRegType));

        // The request is handed to the TinyMessageMenu overlay, which reports back through
        // HandleFetchComplete.
        WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams
        {
            message = "Creating Guild",
            requests = requests,
            resolveFunc = HandleFetchComplete,
        });
    }

    private void HandleFetchComplete(JSONWrapper json, bool success, string message)
    {
        if (success)
        {
            // The close function is set before CloseWindow so that GuildPlayerMenu opens after
            // this window has closed.
            parentWindow.SetCloseFunc(() =>
            {
                WindowManager2.GetInstance().OpenWindowOverlay<GuildPlayerMenu>();
            });
            WindowManager2.GetInstance().CloseWindow();
        }
        else
        {
            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams
            {
                title = "OOPS",
                message = message,
                but1Text = "OK"
            });
        }

    }

    private void Refresh()
    {
        switch (curRegType)
        {
            case Alliance.RegistrationType.OPEN:
                typeLabel.text = "Anyone can join";
                break;
            case Alliance.RegistrationType.INVITE:
                typeLabel.text = "Join by request";
                break;
        }

        var status = Client.ClientManager.client.userData.resources.xpStatus;

        // Below the minimum level the form is hidden and replaced by an error message that names
        // the required level.
        if (status.currentLevel.id >= CodexGeneral.instance.minGuildLevel)
        {
            errorLabel.gameObject.SetActive(false);
            mainContent.SetActive(true);
        }
        else
        {
            errorLabel.gameObject.SetActive(true);
            errorLabel.text = "You need to be a Level " + CodexGeneral.instance.minGuildLevel + " Hero to be able to create a guild!";
            errorLabel.Commit();
            mainContent.SetActive(false);
        }


    }

    public override void Init(Window2 parentWindow)
    {
        base.Init(parentWindow);
        // Each Init starts from OPEN, whatever was chosen before.
        curRegType = Alliance.RegistrationType.OPEN;

        Refresh();
    }

    public override void RefreshDisplay()
    {
    }

}
