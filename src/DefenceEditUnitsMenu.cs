/*
 * Lets the player choose which unit definition fills a defence slot. ProcessOpen stores the
 * parameters, turns off the editor's top fade and lays out one icon per candidate definition.
 * Releasing an icon checks the credit budget. If it fits, customCloseFunc receives the definition
 * and the window closes; otherwise an alert explains the shortfall. Remove passes null to the
 * callback, and back closes without calling it. Icon handlers are removed in ProcessClose, and the
 * top fade is turned back on in FinaliseDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Client.Data;
using UnityEngine;

public class DefenceEditUnitsMenuParams : Window2Params
{
    /// <summary>
    /// Receives the chosen definition, or null when remove is pressed. It is never called on back.
    /// </summary>
    public Action<PlaceableDef> customCloseFunc;
    public PlaceableDef existingPlaceable;
    public List<PlaceableDef> potentialPlaceablesList;
}

public class DefenceEditUnitsMenu : Window2
{
    public InputElement backButton;
    public InputElement removeButton;
    public GameObject iconPrefab;
    public Transform iconCentreLocation;
    private List<UnitIconFull> unitIcons;


    private DefenceEditUnitsMenuParams param;

    protected override void Enable()
    {
        backButton.inputAction += HandleinputAction;
        removeButton.inputAction += HandleinputAction;
        background.inputAction += HandleinputAction;
    }


    protected override void Disable()
    {
        backButton.inputAction -= HandleinputAction;
        removeButton.inputAction -= HandleinputAction;
        background.inputAction -= HandleinputAction;
    }


    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        if (action == InputElement.InputAction.Release)
            if (element == backButton)
            {
                CloseSelf();
            }
            else if (element == removeButton)
            {
                if (param.customCloseFunc != null) param.customCloseFunc(null);
                CloseSelf();
            }
    }


    private void RefreshDisplay()
    {
        // Remove is shown only when a placeable already fills the slot.
        removeButton.gameObject.SetActive(param.existingPlaceable != null);

        var count = 0;
        var pos = Vector3.zero;
        var gapX = 30f;

        // Centres the row around iconCentreLocation. With four candidates and a 30 gap, the first
        // icon starts at -45, giving positions -45, -15, 15 and 45.
        pos.x -= (param.potentialPlaceablesList.Count - 1) * (gapX / 2f);

        unitIcons = new List<UnitIconFull>();

        param.potentialPlaceablesList.ForEach(delegate(PlaceableDef placeableDef)
        {
            var iconObj = Instantiate(iconPrefab) as GameObject;
            iconObj.transform.parent = iconCentreLocation;
            iconObj.transform.localPosition = pos;
            iconObj.transform.localScale = Vector3.one;
            pos.x += gapX;

            var iconInfo = iconObj.GetComponent<UnitIconFull>();
            iconInfo.Init(count, placeableDef);

            var creditsRemaining = GameSceneManager.instance.credits.GetRemainingAmount();

            if (param.existingPlaceable != null)
                creditsRemaining += param.existingPlaceable.GetInfo().credits;

            iconInfo.inputElement.inputAction += HandleUnitIconInputAction;

            // Icons take this window's layer, including inactive children, so they render with the
            // menu.
            foreach (var trans in iconObj.GetComponentsInChildren<Transform>(true))
                trans.gameObject.layer = gameObject.layer;

            unitIcons.Add(iconInfo);
        });
    }


    /// <summary>
    /// The budget is the scene's remaining credits plus the existing placeable's level credits.
    /// With 10 remaining, an existing cost of 5 and a candidate cost of 12, the budget is 15, so
    /// the choice is accepted. The alert shows the zero-based level id plus one.
    /// </summary>
    private void HandleUnitIconInputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        if (action == InputElement.InputAction.Release)
        {
            var unitIcon = unitIcons.Find(obj => obj.inputElement == element);
            var spendCredits = unitIcon.placeableDef.GetLevel().credits;
            var creditsRemaining = GameSceneManager.instance.credits.GetRemainingAmount();

            if (param.existingPlaceable != null)
                creditsRemaining += param.existingPlaceable.GetLevel().credits;

            if (spendCredits <= creditsRemaining)
            {
                if (param.customCloseFunc != null) param.customCloseFunc(unitIcon.placeableDef);
                CloseSelf();
            }
            else
            {
                WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams
                {
                    title = "OOPS",
                    message = "You don't have enough credits left to deploy a Level " +
                              (unitIcon.placeableDef.GetLevel().id + 1) + " " +
                              unitIcon.placeableDef.GetInfo().name,
                    but1Text = "OK"
                });
            }
        }
    }


    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
        param = parameters as DefenceEditUnitsMenuParams;

        EditorUI.instance.ToggleTopFade(false);

        RefreshDisplay();

        OnOpenComplete();
        yield break;
    }


    /// <summary>
    /// Unhooks the per-icon handlers added in RefreshDisplay before the base close runs.
    /// </summary>
    protected override IEnumerator ProcessClose()
    {
        foreach (var iconInfo in unitIcons) iconInfo.inputElement.inputAction -= HandleUnitIconInputAction;

        return base.ProcessClose();
    }


    /// <summary>
    /// Turns the top fade back on, undoing ProcessOpen.
    /// </summary>
    public override void FinaliseDestroy()
    {
        EditorUI.instance.ToggleTopFade(true);

        base.FinaliseDestroy();
    }
}
