/*
 * Browses the defence placeables from CodexDefences one at a time, showing each name and its
 * credit cost against GameSceneManager's remaining credits. Next and previous wrap through the
 * list. The main button closes the window only when the shown placeable is affordable.
 * ScrollItems, RefreshDisplay and the main-button check all share scrollIndex.
 */
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;
using UnityEngine;

public class DefenceBuildMenu : Window2
{
    public InputElement closeButton;
    public tk2dTextMesh titleLabel;
    public tk2dTextMesh creditsLabel;
    
    public InputElement mainButton;
    
    public InputElement nextButton;
    public InputElement prevButton;
    
    private List<PlaceableInfo> placeables;
    
    /// <summary>
    /// Position in placeables; starts at 0 and wraps at both ends in ScrollItems.
    /// </summary>
    private int scrollIndex = 0;
    
    public Transform modelLocation;
    
    protected override void Enable()
    {
        closeButton.inputAction += HandleinputAction;
        mainButton.inputAction += HandleinputAction;
        nextButton.inputAction += HandleinputAction;
        prevButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
	}
    
    protected override void Disable()
    {
        closeButton.inputAction -= HandleinputAction;
        mainButton.inputAction -= HandleinputAction;
        nextButton.inputAction -= HandleinputAction;
        prevButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}
    
    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
		// On every callback, before the action type is checked, cancels inputs on the cameras
		// tagged MainCamera or GUICamera.
		GlobalCameraInputHandler.FindAll((cam) => { return cam.CompareTag("MainCamera") || cam.CompareTag("GUICamera"); }).ForEach((cam) => { cam.CancelInputs();});
        if (action == InputElement.InputAction.DOWN)
        {
            if (element == closeButton)
            {
                CloseSelf();
            }
            else if(element == mainButton)
            {
                // A placeable is affordable when remaining credits are at least its cost. With 100
                // left, a 100 CR item closes the menu and a 150 CR item leaves it open.
                if(GameSceneManager.instance.credits.GetRemainingAmount() >= placeables[scrollIndex].credits)
                {
                    CloseSelf();
                }
            }
            else if(element == nextButton)
            {
                ScrollItems(1);
            }
            else if(element == prevButton)
            {
                ScrollItems(-1);
            }
        }
    }
    
    private void ScrollItems(int change)
    {
        scrollIndex += change;
        if(scrollIndex < 0)
        {
            // With 5 placeables, 0 - 1 becomes 4, and 4 + 1 becomes 0.
            scrollIndex = placeables.Count - 1;
        }
        else if(scrollIndex >= placeables.Count)
        {
            scrollIndex = 0;
        }
        
        RefreshDisplay();
    }
    
    private void RefreshDisplay()
    {
        PlaceableInfo placeableInfo = placeables[scrollIndex];
        // A null entry leaves the labels showing the previous placeable.
        if(placeableInfo == null)
        {
            return;
        }
        
        titleLabel.text = placeableInfo.name.ToUpper();
        titleLabel.Commit();
        
        creditsLabel.text = placeableInfo.credits + " CR";
        // Red when the cost is above the remaining credits, matching the main-button check, so an
        // equal cost stays white.
        creditsLabel.color = placeableInfo.credits > GameSceneManager.instance.credits.GetRemainingAmount() ? Color.red : Color.white;
        creditsLabel.Commit();
    }
    
    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {        
        OnOpenComplete();
        // Reloads the list on each open and shows the entry at the current scrollIndex.
        placeables = CodexDefences.instance.GetPlaceables();
        RefreshDisplay();
        yield break;
    }
}
