/*
 * Blocks the screen with an animated "Please wait for the outcome" message while the local
 * player's camp is being raided. Two coroutines start on open: one sends a request every 5
 * seconds, and one cycles the trailing dots every second. After each response, HandlePingComplete
 * reads the local user's raid stats and loads the Map scene once the raid is over or has timed
 * out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Client;
using UserStats = Client.Data.FreezerUserData3StatsDef;

/// <summary>
/// Holds no data; the menu needs only the local user's state.
/// </summary>
public class UserRaidCampUnderAttackMenuParams : Window2Params
{
}

public class UserRaidCampUnderAttackMenu : Window2
{
    public tk2dTextMesh textLabel;

    /// <summary>
    /// Cycles 0 through 5, so the text shows no dots, then one, up to five, and then starts over.
    /// </summary>
    private int dotCount;

    /// <summary>
    /// The window has no inputs, so there is nothing to subscribe.
    /// </summary>
    protected override void Enable()
    {
    }

    protected override void Disable()
    {
    }

    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
        StartCoroutine(RefreshCo());
        StartCoroutine(RefreshTextCo());
        
        OnOpenComplete();
        yield break;
    }

    private IEnumerator RefreshCo()
    {
        while (true) {
            // A bare FreezerRequest; its only use here is to trigger HandlePingComplete every 5
            // seconds.
            ClientManager.client.Send(new FreezerRequest(), HandlePingComplete);
            yield return new WaitForSeconds(5.0f);
        }
    }

    private IEnumerator RefreshTextCo()
    {
        while (true) {
            string text = "Please wait for the outcome";
            for (int i = 0; i < dotCount; i++) {
                text += ".";
            }
            textLabel.text = text;
            textLabel.Commit();

            dotCount++;
            // The increment from 5 makes 6, which resets to 0, giving six states in all.
            if (dotCount > 5) {
                dotCount = 0;
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    private void HandlePingComplete(FreezerRequest req, AuthWWW.Result res)
    {
        // Unity's overloaded equality is true once this component is destroyed, so late responses
        // after the window is gone are ignored.
        if (this == null) {
            return;
        }

        // Leaves when the raid status is OPEN or the time since raidLockedUntil, by
        // server-adjusted time, exceeds the codex raid-camp timeout.
        if (ClientManager.client.userData.stats.raidStatus == UserStats.RaidStatus.OPEN || ClientManager.client.serverAdjustedUTC.sec - ClientManager.client.userData.stats.raidLockedUntil.sec > Client.Data.Codex.CodexVillage.instance.GetRaidCampTimeout()) {
            GameSceneSettings.lastMapLayer = Map.Layer.WORLD;
            SceneLoader.GetInstance().LoadScene("Map");
        }
    }
}
