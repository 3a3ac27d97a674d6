/*
 * Shows a small blocking message window while a list of freezer requests is sent to the server one
 * at a time, then reports the result to the caller. ProcessOpen starts a timeout coroutine, an
 * animated-dots coroutine when there are requests, and a one-second pause before the first send.
 * Each finished request either moves curRequestId on and sends the next one, or ends the chain on
 * an error or after the last request. Whichever path closes the window, FinaliseDestroy passes the
 * last JSON, the success flag and outMessage to resolveFunc.
 */
#pragma warning disable 108
#pragma warning disable 114
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class TinyMessageMenuParams : Window2Params {
    public Action<JSONWrapper,bool,string> resolveFunc;
    public string message = string.Empty;
    public bool showBackground;
    public string successMessage = string.Empty;
    public List<Client.FreezerRequest> requests = new List<Client.FreezerRequest>();
    /// <summary>
    /// Any negative value makes DoTimeout use its default of 15 seconds; zero or more is used as
    /// the timeout in seconds.
    /// </summary>
    public float overrideTime = -1f;
}
public class TinyMessageMenu : Window2 {
    public tk2dTextMesh bodyLabel;
    private TinyMessageMenuParams param;
    private bool wasSuccessful;
    /// <summary>
    /// Index into param.requests of the request in flight; it only advances after a success that
    /// was not the last request.
    /// </summary>
    private int curRequestId;
    /// <summary>
    /// Holds the most recent response JSON, which is passed to resolveFunc even when the window
    /// closes on an error.
    /// </summary>
    private JSONWrapper json = new JSONWrapper();
    private string outMessage = string.Empty;
    protected override void Enable() {
        this.background.inputAction += new InputElement.OnInputAction(this.HandleinputAction);
    }
    protected override void Disable() {
        this.background.inputAction -= new InputElement.OnInputAction(this.HandleinputAction);
    }
    private void HandleinputAction(InputElement element,InputElement.InputAction action,IInput input) {
        // Taps on the background are swallowed by cancelling all camera inputs, so they do not
        // reach the scene behind the window.
        GlobalCameraInputHandler.CancelAllInputs();
    }
    protected override IEnumerator ProcessOpen(Window2Params parameters) {
        this.param = parameters as TinyMessageMenuParams;
        if(!this.param.showBackground) {
            // Hides the dimming sprite by setting its alpha to zero and rebuilding its mesh.
            this.backgroundSprite.config.alpha = 0f;
            this.backgroundSprite.RegenerateMesh();
        }
        this.bodyLabel.text = this.param.message.ToUpper();
        this.bodyLabel.Commit();
        base.OnOpenComplete();
        // These coroutines are started by name so that OnRequestComplete can stop them by name
        // with StopCoroutine(string).
        base.StartCoroutine("DoTimeout");
        if(this.param.requests.Count > 0) {
            base.StartCoroutine("DoUpdate");
        }
        // With an empty requests list nothing is sent, so the window stays open until DoTimeout
        // closes it as a failure.
        base.StartCoroutine(this.PauseAndRequest());
        yield break;
    }
    private IEnumerator DoUpdate() {
        int count = 0;
        while(true) {
            count++;
            // count cycles 1, 2, 3, 0, so the message gains zero to three dots on each side; for
            // example, count 2 and "saving" give "..SAVING..".
            if(count > 3) {
                count = 0;
            }
            string msg = string.Empty;
            for(int i = 0;i < count;i++) {
                msg += ".";
            }
            msg += this.param.message;
            for(int i = 0;i < count;i++) {
                msg += ".";
            }
            this.bodyLabel.text = msg.ToUpper();
            this.bodyLabel.Commit();
            yield return new WaitForSeconds(0.4f);
        }
    }
    private IEnumerator DoTimeout() {
        yield return new WaitForSeconds((this.param.overrideTime < 0f)?15f:this.param.overrideTime);
        this.wasSuccessful = false;
        this.outMessage = "Sorry, there was a problem, please try again in a moment";
        this.CloseSelf();
    }
    private IEnumerator PauseAndRequest() {
        yield return new WaitForSeconds(1f);
        this.DoNextRequest();
    }
    private void DoNextRequest() {
        if(this.curRequestId < this.param.requests.Count) {
            Client.ClientManager.client.Send<Client.FreezerRequest>(this.param.requests[this.curRequestId],new Action<Client.FreezerRequest,AuthWWW.Result>(this.OnRequestComplete));
        }
    }
    private void OnRequestComplete(Client.FreezerRequest req,AuthWWW.Result res) {
        // The dots and the timeout are stopped once the chain ends, on an error or on the last
        // request, so DoTimeout cannot later replace the result.
        if(res.error != null || this.curRequestId == this.param.requests.Count - 1) {
            base.StopCoroutine("DoUpdate");
            base.StopCoroutine("DoTimeout");
        }
        // Unity's overloaded equality treats a destroyed window as null, so a response that
        // arrives after the window is gone is ignored.
        if((UnityEngine.Object)this == (UnityEngine.Object)null) {
            return;
        }
        this.json = res.json;
        if(res.error == null) {
            if(this.curRequestId == this.param.requests.Count - 1) {
                this.outMessage = this.param.successMessage;
                this.wasSuccessful = true;
                // An empty successMessage closes the window at once; otherwise the message is
                // shown with a punch-scale animation for one second first.
                if(this.param.successMessage.Length > 0) {
                    base.StartCoroutine(this.DoEndWindow());
                }
                else {
                    this.CloseSelf();
                }
            }
            else {
                this.curRequestId++;
                this.DoNextRequest();
            }
        }
        else {
            // The server's error description becomes the message returned to resolveFunc.
            this.outMessage = res.error.desc.ToUpper();
            this.wasSuccessful = false;
            this.CloseSelf();
        }
    }
    private IEnumerator DoEndWindow() {
        this.bodyLabel.text = this.param.successMessage.ToUpper();
        this.bodyLabel.Commit();
        iTween.PunchScale(this.mainUI,Vector3.one * 0.7f,0.4f);
        yield return new WaitForSeconds(1f);
        this.CloseSelf();
    }
    public override void FinaliseDestroy() {
        // This runs on every close path, so the caller always receives json, wasSuccessful and
        // outMessage whenever resolveFunc is set.
        if(this.param.resolveFunc != null) {
            this.param.resolveFunc(this.json,this.wasSuccessful,this.outMessage);
        }
        base.FinaliseDestroy();
    }
}
