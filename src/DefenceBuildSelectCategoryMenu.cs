/*
 * Shows the defence category picker. While enabled, it listens to the close, back and background
 * inputs and to every category button. Picking a category records tracking events and then opens
 * the item menu with that category as its parameter. Close and back both just close this window.
 * During the tutorial, opening the window points a hint arrow at the second category button.
 */
using System.Collections;
using System.Collections.Generic;
using Client.Data.Codex;
using UnityEngine;

public class DefenceBuildSelectCategoryMenu : Window2
{
    public InputElement closeButton;
    public InputElement backButton;

    public List<DefenceBuildingCategoryButton> categoryButtons;

    protected override void Enable()
    {
        closeButton.inputAction += HandleinputAction;
        backButton.inputAction += HandleinputAction;
        background.inputAction += HandleinputAction;

        categoryButtons.ForEach(obj => { obj.OnSelectCategory += HandleOnSelectCategory; });
    }


    protected override void Disable()
    {
        closeButton.inputAction -= HandleinputAction;
        backButton.inputAction -= HandleinputAction;
        background.inputAction -= HandleinputAction;

        categoryButtons.ForEach(obj => { obj.OnSelectCategory -= HandleOnSelectCategory; });
    }


    void HandleOnSelectCategory(PlaceableInfo.Category cat)
    {
        // tracking - select panel
        TrackingManager.Track("SelectDefenceCategory", cat.ToString());
        TrackingManager.TrackGAEvent("Editor", "Select Defence Category", cat.ToString());

        WindowManager2.GetInstance().OpenWindow<DefenceBuildSelectItemMenu>(
            new DefenceBuildSelectItemMenuParams {category = cat});
    }


    /// <summary>
    /// While an enabled hint arrow targets some other input, every action is ignored, so the
    /// tutorial can limit the player to the highlighted control.
    /// </summary>
    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        // check if it is blocked by hint arrow
        if (GlobalAssetManager.GetInstance().hintArrow.isEnabled &&
            GlobalAssetManager.GetInstance().hintArrow.targetInput != null &&
            GlobalAssetManager.GetInstance().hintArrow.targetInput != element)
            return;

        // Any action that gets past the hint check cancels input on cameras tagged MainCamera,
        // even a press on the background, which has no other effect here.
        GlobalCameraInputHandler.FindAll(cam => cam.CompareTag("MainCamera")).ForEach(cam => cam.CancelInputs());

        if (action == InputElement.InputAction.Release)
        {
            if (element == closeButton)
            {
                CloseSelf();
            }
            else if (element == backButton)
            {
                CloseSelf();
            }
        }
    }


    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
        // The tutorial branch indexes the second button, so categoryButtons needs at least two
        // entries when in the tutorial.
        if (GameSceneManager.instance.IsInTutorial())
            GlobalAssetManager.GetInstance().ShowHintArrow(categoryButtons[1].inputElement,
                categoryButtons[1].transform, HintArrow.Rotation.LEFT);

        OnOpenComplete();
        yield break;
    }
}
