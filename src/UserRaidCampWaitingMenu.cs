/*
 * Waits for a pending camp raid to start after the attack request, showing who is being travelled
 * to and an animated status line. On open it sets GameSceneSettings.isDoingCampRaid and polls the
 * server with the report id every 5 seconds. An in-progress report starts the raid, and a
 * completed one closes the window with an alert explaining why. Cancel stops the polling, sends a
 * cancel request and closes the window when the response arrives; closing clears the flag and
 * stops the polling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Client;
using Client.Data.Codex;

public class UserRaidCampWaitingMenuParams : Window2Params
{
    /// <summary>
    /// Server report id, used both for the pending check and for the cancel request.
    /// </summary>
    public string reportId;
    /// <summary>
    /// Defender's name, shown in the title and body labels.
    /// </summary>
    public string username;
}

public class UserRaidCampWaitingMenu : Window2
{
	public InputElement cancelButton;
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh bodyLabel;
	public tk2dTextMesh textLabel;
	
	private UserRaidCampWaitingMenuParams param;
    private int dotCount;

    protected override void Enable()
    {
		cancelButton.inputAction += HandleinputAction;
        background.inputAction += HandleinputAction;
    }

    protected override void Disable()
    {
		cancelButton.inputAction -= HandleinputAction;
        background.inputAction -= HandleinputAction;
    }

    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        if (action == InputElement.InputAction.CLICK) {
            if (element == cancelButton) {
                CancelRaid();
            }
        }
    }
	
	private void CancelRaid()
	{
		// Stops only the polling coroutine, so the dot animation keeps running until the window
		// closes.
		StopCoroutine("RefreshCo");

        // Hiding the button prevents a second cancel request while the first is pending.
        cancelButton.gameObject.SetActive(false);

        Debug.Log("---param.reportId:" + param.reportId);
        ClientManager.client.Send(new CancelVillageAttackRequest(param.reportId), HandleCancelComplete);
	}

    /// <summary>
    /// Closes whatever the result, since the response is not inspected.
    /// </summary>
    private void HandleCancelComplete(FreezerRequest req, AuthWWW.Result res)
    {
        if (this == null) {
            return;
        }

        CloseSelf();
    }

    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
        param = parameters as UserRaidCampWaitingMenuParams;

        GameSceneSettings.isDoingCampRaid = true;

        // Started by name so that StopCoroutine("RefreshCo") in CancelRaid and ProcessClose can
        // stop it; Unity stops by name only coroutines started by name.
        StartCoroutine("RefreshCo");
        StartCoroutine("RefreshTextCo");

        OnOpenComplete();

        // Fills the labels after OnOpenComplete has been called.
        Refresh();
        yield break;
    }

    protected override IEnumerator ProcessClose()
    {
        // Cleared on every close path, including cancel and completion, so the flag set in
        // ProcessOpen does not outlive the window.
        GameSceneSettings.isDoingCampRaid = false;
        StopCoroutine("RefreshCo");
        return base.ProcessClose();
    }

    private IEnumerator RefreshCo()
    {
        while (true) {
            ClientManager.client.Send(new CheckPendingAttackUserVillageRequest(param.reportId), HandlePingComplete);
            yield return new WaitForSeconds(5.0f);
        }
    }

    private IEnumerator RefreshTextCo()
    {
        while (true) {
            string text = "Your raid will commence soon";
            for (int i = 0; i < dotCount; i++) {
                text += ".";
            }
            textLabel.text = text;
            textLabel.Commit();

            dotCount++;
            if (dotCount > 5) {
                dotCount = 0;
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    private void HandlePingComplete(FreezerRequest req, AuthWWW.Result res)
    {
        if (this == null) {
            return;
        }

        if (res.error == null) {
            CampRaidReport report = new CampRaidReport();
            res.json.Get<CampRaidReport>("report", ref report);
            if (report.status == CampRaidReport.Status.InProgress) {
                // The raid starts only if the reported defending troops still meet the limit;
                // otherwise polling continues.
                if (report.defTroops.Count >= Client.Data.Codex.CodexVillage.instance.GetRaidCampLimit()) {
                    GameSceneSettings.StartCampRaid(Client.Data.Codex.CodexVillage.instance.GetRaidCampDefence(), report);
                }
            }
            else if (report.status == CampRaidReport.Status.Completed) {
                if (report.finishType == CampRaidReport.FinishType.DefenderInvalid) {
                    SetCloseFunc(
                        () => {
                            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(
                                new AlertMenuParams {
                                    title = "OOPS",
                                    message = report.defender + " no longer has enough troops.",
                                    but1Text = "OK"
                                }
                            );
                        }
                    );
                }
                else {
                    SetCloseFunc(
                        () =>
                        {
                            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(
                                new AlertMenuParams {
                                    title = "OOPS",
                                    message = report.defender + " can no longer be attacked.",
                                    but1Text = "OK"
                                }
                            );
                        }
                    );
                }
                CloseSelf();
            }
        }
    }

    /// <summary>
    /// Fills the title and body labels from the defender's name.
    /// </summary>
    private void Refresh()
    {
        titleLabel.text = "Troops are travelling to " + param.username + ".";
        titleLabel.Commit();
        bodyLabel.text = "(note that " + param.username + "'s gold and troops may change while you are travelling!)";
        bodyLabel.Commit();
    }
}
