/*
 * Shows the news window and keeps its listed NewsListItem objects in step with the window's click
 * state. ProcessOpen calls DrawNews, which destroys every item object in newsItemList and empties
 * the list, then completes the open and records view tracking.
 */
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data.Codex;
using UnityEngine;

public class NewsMenu : Window2 {
    public InputElement closeButton;

    public GameObject itemPrefab;
    public ScrollArea scrollArea;
    public GameObject itemContainer;

    private List<NewsListItem> newsItemList = new List<NewsListItem>();

    protected override void Enable() {
        background.inputAction += HandleinputAction;
        closeButton.inputAction += HandleinputAction;
    }

    protected override void Disable() {
        background.inputAction -= HandleinputAction;
        closeButton.inputAction -= HandleinputAction;
    }

    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input) {
        GlobalCameraInputHandler.CancelAllInputs();
        if (action == InputElement.InputAction.DOWN) {
            if (element == closeButton) {
                CloseSelf();
            }
        }
    }

    /// <summary>
    /// Passes the enabled state to each listed item as well as to the base window, so the items
    /// stop responding whenever the window's clicks are disabled.
    /// </summary>
    protected override void SetClickEnabled(bool isEnabled) {
        Debug.Log("SetClickEnabled(" + isEnabled + ")");
        base.SetClickEnabled(isEnabled);
        newsItemList.ForEach(delegate(NewsListItem obj) {
            obj.SetEnabled(isEnabled);
        });
    }

    private void DrawNews() {
        newsItemList.ForEach(delegate (NewsListItem obj) {
            Destroy(obj.gameObject);
        });
        // The list is cleared after destroying the objects so it no longer holds destroyed items
        // that a later SetClickEnabled would touch.
        newsItemList.Clear();
    }



    protected override IEnumerator ProcessOpen(Window2Params parameters) {
        DrawNews();



        OnOpenComplete();

        TrackingManager.Track("NewsWindow");
        TrackingManager.TrackGAEvent("UI", "View News");


        yield break;
    }
}
