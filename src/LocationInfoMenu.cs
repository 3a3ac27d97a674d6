/*
 * Shows a location's name and description and starts a PVE attack on it. Opening the window
 * records tracking events for the location id. Attacking sets the scene to game mode with PVE
 * info. It then either uses the location's own defence, when the codex marks it as an intro mine,
 * or queues a request for the full location. The request list, which may be empty, goes to
 * GameSceneSettings.TryPlayGame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client.Data.Codex;
using Client;

public class LocationInfoMenuParams : Window2Params
{
    public LocationInfo location;
}

public class LocationInfoMenu : Window2
{
    public GeekSprite geekSprite;

    public tk2dTextMesh titleLabel;

    public tk2dTextMesh descriptionLabel;

    public InputElement closeButton;

    public InputElement attackButton;

    private LocationInfoMenuParams param;

    protected override void Enable()
    {
        closeButton.inputAction += HandleinputAction;
        attackButton.inputAction += HandleinputAction;
        background.inputAction += HandleinputAction;
    }

    protected override void Disable()
    {
        closeButton.inputAction -= HandleinputAction;
        attackButton.inputAction -= HandleinputAction;
        background.inputAction -= HandleinputAction;
    }

    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        GlobalCameraInputHandler.CancelGUICameraInputs();
        if (action == InputElement.InputAction.DOWN)
        {
            if (element == closeButton)
            {
                CloseSelf();
            }
            else if (element == attackButton)
            {
                AttackLocation();
            }
        }
    }

    private void AttackLocation()
    {
        // Set before the branch so both paths start a PVE game.
        GameSceneSettings.mode = GameMode.GAME;
        GameSceneSettings.gameInfoMode = GameInfoMode.PVE;

        
        List<FreezerRequest> reqs = new List<FreezerRequest>();

        // Intro mine locations already carry their defence, so nothing is fetched; for other
        // locations neither field is set here and the full location is requested instead.
        if(CodexWorld.instance.IsLocationIntroMine(param.location.id))
        {
            GameSceneSettings.locationInfo = param.location;
            GameSceneSettings.defence = param.location.defence;
        }
        else
        {
            reqs.Add(new GetLocationFullRequest(param.location.id, false, GameSettings.instance.buildSettings.bundleVersion));
        }

        GameSceneSettings.TryPlayGame(reqs);
    }

    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
        param = parameters as LocationInfoMenuParams;

        // The name is upper-cased for the title, and the description goes through ProcessGameText
        // before display.
        titleLabel.text = param.location.name.ToUpper();
        titleLabel.Commit();

        descriptionLabel.text = param.location.description.ProcessGameText();
        descriptionLabel.Commit();

        TrackingManager.Track("LocationWindow", param.location.id);
        TrackingManager.TrackGAEvent("UI", "View Location", param.location.id.ToString());

        OnOpenComplete();

        yield break;
    }
}
