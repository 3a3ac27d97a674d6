/*
 * Runs the server requests queued for the next scene one at a time and stores each response's
 * location or PvP defence data in GameSceneSettings. When the last request succeeds, it hands
 * control to SceneLoader to move on to the next scene. A 15-second coroutine started on entry
 * loads the Map scene unless a final success, a failure or Unload stops it first. A failed request
 * stops the chain and shows an alert whose OK button returns to the Map.
 */
using System;
using System.Collections;
using UnityEngine;
using Client;

public class LoadingScene : MonoBehaviour, ILoadingScene {

    public LoadingSceneCamera cam;
    public tk2dTextMesh messageLabel;

    /// <summary>
    /// Index into SceneLoader's requestQueue of the request currently in flight; it only advances
    /// after a successful response.
    /// </summary>
    int curRequestId = 0;

    void Awake () {
    }

    // Use this for initialization
    void Start () {
        this.Process();
    }

    void Process () {

        // Started by name so the string-based StopCoroutine calls later can cancel it.
        this.StartCoroutine("DoTimeout");

        // do a request or move on to next scene
        if(SceneLoader.GetInstance().requestQueue.Count > 0) {
            DoNextRequest();
        } else {
            StartCoroutine(SceneLoader.GetInstance().GoToNextScene(this));
        }
    }

    IEnumerator DoTimeout() {
        yield return new WaitForSeconds(15);
        SceneLoader.GetInstance().LoadScene("Map");
    }

    IEnumerator PauseAndRequest() {
        yield return new WaitForSeconds(1);
        this.DoNextRequest();
    }

    void DoNextRequest() {
        if(curRequestId < SceneLoader.GetInstance().requestQueue.Count ) {
            ClientManager.client.Send(SceneLoader.GetInstance().requestQueue[curRequestId], this.OnRequestComplete);
        }
    }

    void OnRequestComplete(FreezerRequest req, AuthWWW.Result res) {

        // scene was unloaded
        if(this == null) {
            return;
        }

        if(res.error == null) {
            if(req is GetLocationFullRequest) {
                Client.Data.Codex.LocationInfo locInfo = new Client.Data.Codex.LocationInfo();
                res.json.Get<Client.Data.Codex.LocationInfo>("location", locInfo);
                GameSceneSettings.locationInfo = locInfo;
                GameSceneSettings.defence = locInfo.defence;
            } else if(req is StartPvPAttackRequest) {
                string reportId = string.Empty;
                res.json.Get("reportId", ref reportId);
                GameSceneSettings.reportId = reportId;
                Client.Data.UserDefenceDef def = new Client.Data.UserDefenceDef();
                // The owner is set from the request's userId before the JSON "def" object fills
                // the remaining fields.
                def.owner = (req as StartPvPAttackRequest).userId;
                res.json.Get<Client.Data.UserDefenceDef>("def", ref def);
                GameSceneSettings.defence = def;

                // set rewards
                GameSceneSettings.rewardResources = new Client.Data.ResourceCollectionDef();
                // Only gold loot is copied into the rewards, taken from the defence's lootGold.
                GameSceneSettings.rewardResources.gold.SetAmount(def.lootGold);
            }

            // Example: with two queued requests, success at index 0 sends index 1; success at
            // index 1 fails this check, and the scene proceeds.
            if(curRequestId < SceneLoader.GetInstance().requestQueue.Count - 1) {
                curRequestId++;
                DoNextRequest();
            } else {
                this.StopCoroutine("DoUpdate");
                this.StopCoroutine("DoTimeout");
                StartCoroutine(SceneLoader.GetInstance().GoToNextScene(this));
            }
        } else {
            Debug.Log("res.error:" + res.error);
            this.StopCoroutine("DoUpdate");
            this.StopCoroutine("DoTimeout");
            // Code 601 shows the server's own description with no title; every other error shows a
            // generic message with the error appended.
            if(res.error.code == 601) {
                var messageBoxManager = WindowManager2.GetInstance();
                var messageBoxParams = new AlertMenuParams();
                messageBoxParams.title = string.Empty;
                messageBoxParams.message = res.error.desc;
                messageBoxParams.but1Text = "OK";
                messageBoxParams.but1Colour = Color.white;
                messageBoxParams.but1Func += ReturnToMap;
                messageBoxManager.OpenWindowOverlay<AlertMenu>(messageBoxParams);
            } else {
                var messageBoxManager = WindowManager2.GetInstance();
                var messageBoxParams = new AlertMenuParams();
                messageBoxParams.title = "UH OH";
                messageBoxParams.message = "Sorry, there was a problem. Please try later.\n\n" + res.error;
                messageBoxParams.but1Text = "OK";
                messageBoxParams.but1Colour = Color.white;
                messageBoxParams.but1Func += ReturnToMap;
                messageBoxManager.OpenWindowOverlay<AlertMenu>(messageBoxParams);
            }
        }
    }

    void ReturnToMap() {
        SceneLoader.GetInstance().LoadScene("Map");
    }

    public IEnumerator Unload() {
        // Stopping the timeout keeps the 15-second coroutine from loading Map after this scene has
        // moved on.
        this.StopCoroutine("DoTimeout");
        GameObject.Destroy(this.gameObject);
        yield break;
    }
}
