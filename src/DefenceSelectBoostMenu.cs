/*
 * Lets the player pick a boost for a defence, following the same pattern as the unit picker.
 * ProcessOpen stores the parameters and lays out one centred icon per candidate boost, each told
 * the existing boost's credits. Releasing an icon passes its boost to TryBoost. If the boost fits
 * the budget, customCloseFunc receives it and the window closes; otherwise an alert is shown.
 * Remove sends null to the callback, and back just closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Client.Data;
using UnityEngine;

public class DefenceSelectBoostMenuParams : Window2Params
{
    /// <summary>
    /// Receives the chosen boost, or null when remove is pressed. It is not called on back.
    /// </summary>
    public Action<BoostDef> customCloseFunc;
    public BoostDef existingBoost;
    public PlaceableDef placeableDef;
    /// <summary>
    /// Starts empty, so a caller that adds nothing gets a window with no icons.
    /// </summary>
    public List<BoostDef> potentialBoostsList = new List<BoostDef>();
}

public class DefenceSelectBoostMenu : Window2
{
    public InputElement backButton;
    public InputElement removeButton;
    public GameObject iconPrefab;
    public Transform iconCentreLocation;
    private List<BoostIconFull> boostIcons;


    private DefenceSelectBoostMenuParams param;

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
        {
            if (element == backButton) // back button
            {
                CloseSelf();
            }
            else if (element == removeButton)
            {
                if (param.customCloseFunc != null) param.customCloseFunc(null);
                CloseSelf();
            }
        }
    }


    private void RefreshDisplay()
    {
        removeButton.gameObject.SetActive(param.existingBoost != null);
        var pos = Vector3.zero;
        var gapX = 30f;

        // Centres the icons. Three boosts with a 30 gap start at -30, giving -30, 0 and 30.
        pos.x -= (param.potentialBoostsList.Count - 1) * (gapX / 2f);

        boostIcons = new List<BoostIconFull>();

        param.potentialBoostsList.ForEach(delegate(BoostDef boostDef)
        {
            var iconObj = Instantiate(iconPrefab) as GameObject;
            iconObj.transform.parent = iconCentreLocation;
            iconObj.transform.localPosition = pos;
            iconObj.transform.localScale = Vector3.one;
            pos.x += gapX;

            var iconInfo = iconObj.GetComponent<BoostIconFull>();
            // Each icon gets the existing boost's level credits, or 0 when the slot is empty.
            iconInfo.Init(boostDef, param.existingBoost != null ? param.existingBoost.GetLevelInfo().credits : 0);

            iconInfo.inputElement.inputAction += HandleBoostIconInputAction;

            foreach (var trans in iconObj.GetComponentsInChildren<Transform>(true))
                trans.gameObject.layer = gameObject.layer;

            boostIcons.Add(iconInfo);
        });
    }


    private void HandleBoostIconInputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        if (action == InputElement.InputAction.Release)
        {
            var boostIcon = boostIcons.Find(obj => obj.inputElement == element);

            TryBoost(boostIcon.boostDef);
        }
    }


    /// <summary>
    /// The budget is the remaining credits plus the existing boost's credits. With 4 remaining and
    /// an existing boost worth 6, a boost costing 10 is accepted, while one costing 11 opens the
    /// alert.
    /// </summary>
    private void TryBoost(BoostDef boostDef)
    {
        var spendCredits = boostDef.GetLevelInfo().credits;
        var creditsRemaining = GameSceneManager.instance.credits.GetRemainingAmount();

        if (param.existingBoost != null) creditsRemaining += param.existingBoost.GetLevelInfo().credits;

        if (spendCredits <= creditsRemaining)
        {
            if (param.customCloseFunc != null) param.customCloseFunc(boostDef);
            CloseSelf();
        }
        else
        {
            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams
            {
                title = "OOPS",
                message = "You don't have enough credits left to add the " + boostDef.GetInfo().name + " Boost",
                but1Text = "OK"
            });
        }
    }


    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
        param = parameters as DefenceSelectBoostMenuParams;

        RefreshDisplay();

        OnOpenComplete();
        yield break;
    }


    /// <summary>
    /// Adds nothing to the base destruction.
    /// </summary>
    public override void FinaliseDestroy()
    {
        base.FinaliseDestroy();
    }
}
