/*
 * Picks a level to open in edit mode, either a codex location or one of three saved editor slots.
 * The left and right buttons cycle an index over the codex location list fetched at open and show
 * the current name. The info button loads the game scene in location-edit mode with a request for
 * that location's full data. Slot buttons instead build a new defence from JSON stored in
 * PlayerPrefs under "EditorSlot" plus the slot number, then load the game scene with no requests.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Client.Data.Codex;
using Client;
using Client.Data;

public class LocationLoadMenu : Window2
{
    public InputElement closeButton;

    public InputElement locationLeftButton;
    public InputElement locationRightButton;
    public tk2dTextMesh locationInfoLabel;

    public InputElement locationInfoButton;

    public InputElement slot1Button;
    public InputElement slot2Button;
    public InputElement slot3Button;

    /// <summary>
    /// Index into locations; wraps over 0..Count-1, and the list must not be empty because
    /// ScrollLocations reads it directly.
    /// </summary>
    private int locationIndex = 0;

    private List<LocationInfo> locations = new List<LocationInfo>();

    protected override void Enable()
    {
        closeButton.inputAction += HandleinputAction;

        locationLeftButton.inputAction += HandleinputAction;
        locationRightButton.inputAction += HandleinputAction;

        locationInfoButton.inputAction += HandleinputAction;

        slot1Button.inputAction += HandleinputAction;
        slot2Button.inputAction += HandleinputAction;
        slot3Button.inputAction += HandleinputAction;

        background.inputAction += HandleinputAction;
    }

    protected override void Disable()
    {
        closeButton.inputAction -= HandleinputAction;

        locationLeftButton.inputAction -= HandleinputAction;
        locationRightButton.inputAction -= HandleinputAction;

        locationInfoButton.inputAction -= HandleinputAction;

        slot1Button.inputAction -= HandleinputAction;
        slot2Button.inputAction -= HandleinputAction;
        slot3Button.inputAction -= HandleinputAction;

        background.inputAction -= HandleinputAction;
    }

    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        // Cancels all camera inputs, not only GUI ones, for every action before the DOWN check.
        GlobalCameraInputHandler.CancelAllInputs();

        if (action == InputElement.InputAction.DOWN)
        {
            if(element == closeButton)
            {
                CloseSelf();
            }
            else if (element == locationLeftButton)
            {
                ScrollLocations(-1);
            }
            else if (element == locationRightButton)
            {
                ScrollLocations(1);
            }
            else if(element == locationInfoButton)
            {
                GoToLocation();
            }
            else if(element == slot1Button)
            {
                LoadSlot(1);
            }
            else if (element == slot2Button)
            {
                LoadSlot(2);
            }
            else if (element == slot3Button)
            {
                LoadSlot(3);
            }
        }
    }

    private void ScrollLocations(int change)
    {
        locationIndex += change;

        // With 5 locations, left from 0 gives 4 and right from 4 gives 0.
        if (locationIndex < 0)
        {
            locationIndex = locations.Count - 1;
        }
        else if (locationIndex >= locations.Count)
        {
            locationIndex = 0;
        }

        locationInfoLabel.text = locations[locationIndex].name.ToUpper();
    }


    private void GoToLocation()
    {
        List<FreezerRequest> reqs = new List<FreezerRequest>();
        // Passes true for the flag, where LocationInfoMenu's attack passes false for the same
        // request type.
        reqs.Add(new GetLocationFullRequest(locations[locationIndex].id, true, GameSettings.instance.buildSettings.bundleVersion));

        GameSceneSettings.mode = GameMode.EDIT;
        GameSceneSettings.editInfoMode = EditInfoMode.LOCATION;

        SceneLoader.GetInstance().LoadScene("Game", reqs);
    }

    private void LoadSlot(int id)
    {
        GameSceneSettings.mode = GameMode.EDIT;
        GameSceneSettings.editInfoMode = EditInfoMode.LOCATION;

        DefenceDef newDefence = new UserDefenceDef();
        // The slot's JSON fills only the defence's data; region and faction get fixed values here.
        newDefence.regionId = "a";
        newDefence.factionType = FactionType.CORRUPTED;
        // The key is "EditorSlot" followed by 1, 2 or 3, matching the slot button pressed.
        newDefence.data.PopulateFromJSON(new JSONWrapper(PlayerPrefs.GetString("EditorSlot" + id)));
        GameSceneSettings.defence = newDefence;

        // No requests are passed; the game scene works from the defence placed in
        // GameSceneSettings just above.
        SceneLoader.GetInstance().LoadScene("Game");
    }

    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
        locations = CodexLocations.instance.GetLocations();
        // A zero change keeps the current index, wrapping it into the new list's range, and shows
        // that location's name.
        ScrollLocations(0);


        OnOpenComplete();
        yield break;
    }
}
