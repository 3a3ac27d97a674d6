/*
 * Shows one news item passed in through NewsItemMenuParams: its date in local time, title,
 * description and link. The OK button closes the window and the link button opens linkURL with
 * Application.OpenURL; the background is subscribed, but no branch handles it.
 */
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data.Codex;
using UnityEngine;

public class NewsItemMenuParams : Window2Params {
    public NewsItemInfo item;
}

public class NewsItemMenu : Window2 {
    public tk2dTextMesh dateLabel;
    public tk2dTextMesh titleLabel;
    public tk2dTextMesh bodyLabel;
    public tk2dTextMesh linkLabel;
    public InputElement linkButton;

    public InputElement okButton;


    private NewsItemMenuParams param;

    protected override void Enable() {
        linkButton.inputAction += HandleinputAction;
        okButton.inputAction += HandleinputAction;

        background.inputAction += HandleinputAction;
    }

    protected override void Disable () {
        linkButton.inputAction -= HandleinputAction;
        okButton.inputAction -= HandleinputAction;
        background.inputAction -= HandleinputAction;
    }

    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input) {
		if (action == InputElement.InputAction.DOWN) {
			if (element == okButton) {
				CloseSelf();
			} else if (element == linkButton) {
                Application.OpenURL(param.item.linkURL);
            }
        }
    }

    protected override IEnumerator ProcessOpen(Window2Params parameters) {
        param = parameters as NewsItemMenuParams;

        dateLabel.text = param.item.date.GetLocalNiceTime();
        dateLabel.Commit();

        titleLabel.text = param.item.title;
        titleLabel.Commit();

        bodyLabel.text = param.item.description;
        bodyLabel.Commit();

        linkLabel.text = param.item.linkURL;
        linkLabel.Commit();
        // An empty linkURL hides the link button, so the OpenURL branch is reachable only for
        // items that have a link. linkURL must not be null, since its Length is read here.
        if (param.item.linkURL.Length == 0) {
            linkButton.gameObject.SetActive(false);
        }

        OnOpenComplete();

        yield break;
    }
}
