/*
 * Signs a user in with a name and password and reports the outcome. Confirming hides the confirm
 * button and shows a waiting message while the LoginRequest is sent. OnLoginComplete then either
 * loads the map scene or restores the button and shows the error in upper case. The register and
 * forgotten-password buttons open their windows through the core window manager.
 */
using UnityEngine;
using System.Collections;
using Client;

public class LoginMenu : Window2
{
    public InputElement closeButton;

    public InputElement confirmButton;

    public InputElement registerButton;

    public InputElement forgotPasswordButton;

    public TextInputElement usernameText;

    public TextInputElement passwordText;

    public tk2dTextMesh messageLabel;

    protected override void Enable()
    {
        closeButton.inputAction += HandleinputAction;
        background.inputAction += HandleinputAction;

        confirmButton.inputAction += HandleinputAction;
        registerButton.inputAction += HandleinputAction;
        forgotPasswordButton.inputAction += HandleinputAction;
    }

    protected override void Disable()
    {
        closeButton.inputAction -= HandleinputAction;

        background.inputAction -= HandleinputAction;

        confirmButton.inputAction -= HandleinputAction;
        registerButton.inputAction -= HandleinputAction;
        forgotPasswordButton.inputAction -= HandleinputAction;
    }

    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        if (action == InputElement.InputAction.DOWN)
        {
            if (element == closeButton)
            {
                CloseSelf();
            }
            else if (element == confirmButton)
            {
                // Hidden until the reply arrives, so the request cannot be sent twice while
                // waiting.
                confirmButton.gameObject.SetActive(false);
                messageLabel.text = "Confirming...";
                messageLabel.Commit();

                ClientManager.client.Send(new LoginRequest(usernameText.GetText(), passwordText.GetText()), OnLoginComplete);
            }
            else if (element == registerButton)
            {
                WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindow<RegisterMenu>();
            }
            else if (element == forgotPasswordButton)
            {
                WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<ForgottenPasswordMenu>();
            }
        }
    }


    private void OnLoginComplete(LoginRequest req, AuthWWW.Result res)
    {
        // A null error means success; any error brings the button back so the user can retry.
        if (res.error == null)
        {
            SceneLoader.GetInstance().LoadScene("Map");
        }
        else
        {
            confirmButton.gameObject.SetActive(true);
            messageLabel.text = res.error.desc.ToUpper();
            messageLabel.Commit();
        }
    }

    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
        OnOpenComplete();
        // Both fields get their prompt text after OnOpenComplete has been called.
        usernameText.SetText("Name", true);
        passwordText.SetText("Password", true);
        yield break;
    }
}
