/*
 * Map icon for the player's own village. Clicking it toggles a sub-menu with buttons to enter the
 * village, list its buildings and open raid logs. Clicks are ignored while any window is open or
 * while the hint arrow reports the clicked element as active. Opening the sub-menu marks the
 * newest camp raid report as seen, raising an alert if it was new. Hints queued through
 * QueueBuildingsHintMenu or QueueEnterHintMenu appear the next time the sub-menu opens.
 */
using Client;
using Client.Data;
using System;
using UnityEngine;

public class MyVillageMapIcon : MonoBehaviour {

    public InputElement inputElement;
    public GameObject subMenu;
    public InputElement editButton;
    public InputElement buildingsButton;
    public InputElement logsButton;
    public GameObject notificationIcon;
    public tk2dTextMesh notificationLabel;
    public GeekSprite lootedIcon;

    bool isShowBuildingsHint = false;
    bool isShowEnterHint = false;
    HintArrow.Type hintType = HintArrow.Type.NONE;

    void Awake()
    {
        subMenu.gameObject.SetActive(false);
        // At wake-up, the buildings button depends on the defensive attack report sequence id.
        // Each toggle later replaces this with a check on the village building count.
        buildingsButton.gameObject.SetActive(ClientManager.client.User.defensiveAttackReports.sequenceId > 0);

        Debug.Log("---ClientManager.client.User.campRaidReports.sequenceId:" + ClientManager.client.User.campRaidReports.sequenceId);
        Debug.Log("---ClientManager.client.userData.profile.lastClearedCampRaidReportId:" + ClientManager.client.userData.profile.lastClearedCampRaidReportId);

        // The looted marker stays visible while the latest raid report sequence id differs from
        // the last one the profile marked as cleared.
        lootedIcon.gameObject.SetActive(ClientManager.client.User.campRaidReports.sequenceId != ClientManager.client.userData.profile.lastClearedCampRaidReportId);
    }

    void OnEnable()
    {
        inputElement.inputAction += HandleinputAction;
        editButton.inputAction += HandleinputAction;
        buildingsButton.inputAction += HandleinputAction;
        logsButton.inputAction += HandleinputAction;
    }

    void OnDisable()
    {
        inputElement.inputAction -= HandleinputAction;
        editButton.inputAction -= HandleinputAction;
        buildingsButton.inputAction -= HandleinputAction;
        logsButton.inputAction -= HandleinputAction;
    }

    void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        if (WindowManager2.GetInstance().currentWindow != null)
            return;

        // Ignores input on an element the hint arrow reports as active.
        if (GlobalAssetManager.GetInstance().hintArrow.IsActive(element))
            return;

        // A press counts only when it is a CLICK action and the input also judges it a click.
        if (action == InputElement.InputAction.CLICK && input.IsConsideredClick())
        {
            if (element == inputElement)
            {
                ClickIcon();
            }
            else if (element == editButton)
            {
                GoToVillage();
            }
            else if (element == buildingsButton)
            {
                // The queued hint type is passed to the building list. Toggling afterwards closes
                // the open sub-menu, which hides the arrow and resets hintType.
                WindowManager2.GetInstance().OpenWindow<VillageBuildingListMenu>(new VillageBuildingListMenuParams { hintType = hintType });
                ToggleMenu();
            }
            else if (element == logsButton)
            {
                WindowManager2.GetInstance().OpenWindow<CampRaidReportsMenu>();
                ToggleMenu();
            }
        }
    }

    /// <summary>
    /// Queued hints are consumed by the next ToggleMenu call that opens the sub-menu.
    /// </summary>
    public void QueueBuildingsHintMenu(HintArrow.Type hintType)
    {
        this.hintType = hintType;
        isShowBuildingsHint = true;
    }

    public void QueueEnterHintMenu()
    {
        isShowEnterHint = true;
    }

    void ClickIcon()
    {
        ToggleMenu();
    }

    void ToggleMenu()
    {
        // Closing the sub-menu hides any hint arrow and forgets the queued hint type.
        subMenu.gameObject.SetActive(!subMenu.activeSelf);
        if (!subMenu.activeSelf)
        {
            GlobalAssetManager.GetInstance().HideHintArrow();
            hintType = HintArrow.Type.NONE;
        }

        // Plays "radial_open" or "radial_close" to match the new state.
        GlobalSoundManager.instance.PlayOneShotById("radial_" + (subMenu.activeSelf ? "open" : "close"));

        // Button visibility is recomputed on every toggle, from the building count and from
        // whether any raid report exists.
        buildingsButton.gameObject.SetActive(ClientManager.client.userData.village.buildings.Count > 0);
        logsButton.gameObject.SetActive(ClientManager.client.User.campRaidReports.sequenceId != 0);

        if (subMenu.activeSelf)
        {
            // Storing the current sequence id and calling OnChanged means the alert appears only
            // once for each new raid report, and the looted marker is hidden.
            if (ClientManager.client.User.campRaidReports.sequenceId != ClientManager.client.userData.profile.lastClearedCampRaidReportId)
            {
                ClientManager.client.userData.profile.lastClearedCampRaidReportId = ClientManager.client.User.campRaidReports.sequenceId;
                ClientManager.client.userData.profile.OnChanged();
                lootedIcon.gameObject.SetActive(false);
                WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams
                {
                    title = "VILLAGE RAIDED!",
                    message = "Your village has been raided.  View your logs to revenge.",
                    but1Text = "OK",
                });
            }

            iTween.ScaleFrom(subMenu.gameObject, iTween.Hash("time", 0.15f, "scale", Vector3.one * 0.9f, "easetype", iTween.EaseType.easeOutQuart));

            // At most one hint is shown per opening, and the buildings hint goes first. A queued
            // enter hint therefore waits for a later opening.
            if (isShowBuildingsHint)
            {
                GlobalAssetManager.GetInstance().ShowHintArrow(buildingsButton, HintArrow.DELAY, buildingsButton.transform, HintArrow.Rotation.RIGHT, new Vector3(-12f, 0, 0), new Vector3(2f, 0), Vector3.one);
                isShowBuildingsHint = false;
            }
            else if (isShowEnterHint)
            {
                GlobalAssetManager.GetInstance().ShowHintArrow(editButton, HintArrow.DELAY, editButton.transform, HintArrow.Rotation.LEFT, new Vector3(12f, 0, 0), new Vector3(2f, 0), Vector3.one);
                isShowEnterHint = false;
            }
        }
    }

    /// <summary>
    /// Hides the sub-menu only. Unlike ToggleMenu, it plays no sound and leaves the hint arrow and
    /// hintType as they are.
    /// </summary>
    public void HideSubMenuIfVis()
    {
        if (subMenu.activeSelf)
        {
            subMenu.gameObject.SetActive(false);
        }
    }

    void GoToVillage()
    {
        SceneLoader.GetInstance().LoadScene("Village");
    }



}
