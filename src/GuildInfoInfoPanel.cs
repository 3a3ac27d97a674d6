/*
 * Shows a guild's details and a join button, and sends either a join or a join application
 * depending on the guild's registration type. CustomInit must set the guild before RefreshDisplay
 * or a click, since both read it. A click checks, in order, the player's level, not already being
 * in a guild, the guild not being full and the guild not being closed; the first check that fails
 * shows an alert. Requests go through a TinyMessageMenu overlay whose resolve callback handles the
 * result. RefreshDisplay hides the button or shows it locked when a check would fail.
 */
using UnityEngine;
using Client;
using System.Collections.Generic;
using Client.Data;

public class GuildInfoInfoPanel : TabPanel {
    public tk2dTextMesh titleLabel;
    public tk2dTextMesh descriptionLabel;
    public tk2dTextMesh membersLabel;
    public tk2dTextMesh leaderContentLabel;
    public tk2dTextMesh trophiesAmountLabel;
    public tk2dTextMesh rankLabel;
    public GeekSprite9Slice joinButtonSprite;
    public InputElement joinButton;

    /// <summary>
    /// Set after a successful application; it keeps the button hidden on later RefreshDisplay calls
    /// for this panel instance.
    /// </summary>
    bool hasRequested = false;

    void OnEnable()
    {
        joinButton.inputAction += HandleinputAction;
    }

    void OnDisable()
    {
        joinButton.inputAction -= HandleinputAction;
    }

    void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
    {
        if(action == InputElement.InputAction.CLICK && element == joinButton){                        
            XPStatus myXP = ClientManager.client.userData.resources.xpStatus;
            if(myXP.currentLevel.id >= Client.Data.Codex.CodexGeneral.instance.minGuildLevel)
            {
                if(!ClientManager.client.userData.IsInAlliance())
                {
                    if(!alliance.IsFull())
                    {
                        if(alliance.regType != Client.Data.Codex.Alliance.RegistrationType.CLOSED)
                        {
                            // In a guild that is not closed, only INVITE leads to an application
                            // and PUBLIC to a direct join; any other registration type does
                            // nothing.
                            if(alliance.regType == Client.Data.Codex.Alliance.RegistrationType.INVITE)
                                DoRequest();
                            else if(alliance.regType == Client.Data.Codex.Alliance.RegistrationType.PUBLIC)
                                DoJoin();
                        }
                        else
                        {
                            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams(){title = "OOPS", message = "You cannot join a closed guild", but1Text = "OK"});
                        }
                    }
                    else
                    {
                        WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams(){title = "OOPS", message = "You cannot join a full guild", but1Text = "OK"});
                    }
                }
                else
                {
                    WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams(){title = "OOPS", message = "You're already in a guild!", but1Text = "OK"});
                }
            }
            else
            {
                // The alert shows the configured minimum guild level.
                WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams(){title = "NOT YET", message = "You need to be a Level "+Client.Data.Codex.CodexGeneral.instance.minGuildLevel +" Hero before you can join a Guild!", but1Text = "OK"});
            }
        }
    }
    Client.Data.Codex.Alliance alliance;
    public void CustomInit(Client.Data.Codex.Alliance alliance)
    {
        this.alliance = alliance;
    }

    void DoRequest () {
        List<FreezerRequest> requests = new List<FreezerRequest>();
        // A single application request for this guild's id.
        requests.Add(new ApplyJoinAllianceRequest(alliance.id));

        // The overlay runs the requests, shows the success text and reports through
        // HandleFetchComplete.
        WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams() { message = "Sending request", overrideTime = 3.0f, requests = requests, successMessage = "Request Sent!", resolveFunc = HandleFetchComplete });
    }

        void HandleFetchComplete (JSONWrapper json, bool success, string message) {
        if(success)
        {
            // On success the button is hidden so this panel cannot send a second application.
            hasRequested = true;
            joinButton.gameObject.SetActive(false);
        }
        else
            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams(){title = "OOPS", message = message, but1Text = "OK"});
    }

    void DoJoin () {
        List<FreezerRequest> requests = new List<FreezerRequest>();
        requests.Add(new JoinAllianceRequest(alliance.id));

        // No success text is given here; HandleJoinComplete handles the result itself.
        WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams() { message = "Joining guild", overrideTime = 2f, requests = requests, resolveFunc = HandleJoinComplete });
	}

	void HandleJoinComplete (JSONWrapper json, bool success, string message) {
		if (success)
		{
            // The close function is set on the parent window before all windows are closed, so it
            // is already in place when the windows close.
            parentWindow.SetCloseFunc(()=>{ WindowManager2.GetInstance().OpenWindowOverlay<GuildPlayerMenu>(); });
            WindowManager2.GetInstance().CloseAllWindows();
		}
		else
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams() { title = "OOPS", message = message, but1Text = "OK" });
	}

    public override void RefreshDisplay()
    {
        // The title label shows the guild's id.
        titleLabel.text = alliance.id;
        titleLabel.Commit();
        leaderContentLabel.text = alliance.owner;
        leaderContentLabel.Commit();
        descriptionLabel.text = alliance.description;
        descriptionLabel.Commit();
        // Member count is shown against the general maxGuildSize from CodexGeneral, followed by
        // the registration type text.
        membersLabel.text = alliance.members.Count +"/"+ Client.Data.Codex.CodexGeneral.instance.maxGuildSize +" members - "+alliance.GetRegType();
        membersLabel.Commit();
        rankLabel.text = "Rank "+alliance.ranking.rank;
        rankLabel.Commit();
        trophiesAmountLabel.text = alliance.ranking.score.ToString();
        trophiesAmountLabel.Commit();
        // The player's own guild is matched by id.
        if(ClientManager.client.userData.IsInAlliance() && ClientManager.client.userData.alliance.id == alliance.id)
        {
            joinButton.gameObject.SetActive(false);
        }
        else if(hasRequested)
        {
            joinButton.gameObject.SetActive(false);
        }
        else
        {
            joinButton.gameObject.SetActive(true);
            // Locked when any of the click-time checks would fail; the button still takes clicks,
            // and the handler shows the matching alert.
            if(ClientManager.client.userData.resources.xpStatus.currentLevel.id < Client.Data.Codex.CodexGeneral.instance.minGuildLevel
            || ClientManager.client.userData.IsInAlliance() || alliance.IsFull()
            || alliance.regType == Client.Data.Codex.Alliance.RegistrationType.CLOSED)
            {
                joinButtonSprite.ChangeToLocked();
            }
            else
            {
                joinButtonSprite.ChangeToWhite();
            }
        }
    }
}
