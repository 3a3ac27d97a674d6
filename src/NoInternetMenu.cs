/*
 * Shows a no-connection message and lets the player retry. The params carry the FreezerRequest
 * that failed and its completion callback. TryAgain resends that same request with the same
 * callback after a short wait, or loads the Map scene when no request was given.
 */
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data.Codex;
using UnityEngine;

public class NoInternetMenuParams : Window2Params {
    public FreezerRequest req;
    public System.Action<FreezerRequest, AuthWWW.Result> completeFunc;
}

public class NoInternetMenu : Window2 {
    public tk2dTextMesh bodyLabel;

    public InputElement tryAgainButton;

    private NoInternetMenuParams param;

    protected override void Enable() {
        background.inputAction += HandleinputAction;
        tryAgainButton.inputAction += HandleinputAction;
    }

    protected override void Disable() {
        background.inputAction -= HandleinputAction;
        tryAgainButton.inputAction -= HandleinputAction;
    }

    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input) {
        if (action == InputElement.InputAction.DOWN) {
            if (element == tryAgainButton) {
                StartCoroutine(TryAgain());
            }
        }
    }

    private IEnumerator TryAgain() {
        if (param.req != null) {
            bodyLabel.text = "...Reconnecting...";
            bodyLabel.Commit();
            // The button is hidden before the two-second wait, so further presses cannot start
            // another resend while one is pending.
            tryAgainButton.gameObject.SetActive(false);
            yield return new WaitForSeconds(2);
            ClientManager.client.Send<FreezerRequest>(param.req, param.completeFunc);
        } else {
            SceneLoader.GetInstance().LoadScene("Map");
        }
    }


    protected override IEnumerator ProcessOpen(Window2Params parameters) {
        param = parameters as NoInternetMenuParams;

        OnOpenComplete();

        // Set after OnOpenComplete, this text overwrites whatever bodyLabel held before.
        bodyLabel.text = "No connection found,\nplease check your settings\nor try again later.";
        bodyLabel.Commit();

        yield break;
    }
}
