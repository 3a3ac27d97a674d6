/*
 * Shows details for one placed defence with tabs for info, units and boosts. ProcessOpen
 * subscribes to the definition's update events, fills the title and level labels and the main
 * panel, then sets up the tabs. Choosing a tab shows exactly one panel. Level-change messages show
 * or hide the boosts tab. The window slides in from 190 units to the right. On close it
 * unsubscribes, runs onStartCloseFunc, slides back out and waits before the base close.
 */
using System;
using System.Collections;
using Client.Data;
using Client.Data.Codex;
using UnityEngine;

public class DefenceInfoMenuParams : Window2Params
{
    public Placeable placeable;
    public Action onStartCloseFunc;
}

public class DefenceInfoMenu : Window2
{
    private enum TabMode
    {
        PRIMARY,
        SECONDARY
    }

    public InputElement closeButton;

    public tk2dTextMesh titleLabel;
    public tk2dTextMesh levelLabel;

    private DefenceInfoMenuParams param;
    public DefenceInfoMainPanel mainPanel;
    public DefenceInfoUnitsPanel unitsPanel;
    public DefenceInfoBoostsPanel boostsPanel;
    public DefenceInfoTabManager tabManager;


    protected override void Enable()
    {
        closeButton.inputAction += HandleinputAction;
        background.inputAction += HandleinputAction;

        tabManager.onSelectTab += HandleOnSelectTab;
        Messenger.addListener(GameMessageType.OnPlaceableLevelChanged, HandleOnPlaceableLevelChanged);
    }


    protected override void Disable()
    {
        closeButton.inputAction -= HandleinputAction;
        background.inputAction -= HandleinputAction;

        tabManager.onSelectTab -= HandleOnSelectTab;
        Messenger.removeListener(GameMessageType.OnPlaceableLevelChanged, HandleOnPlaceableLevelChanged);
    }


    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        if (action == InputElement.InputAction.Release)
            if (element == closeButton)
            {
                CloseSelf();
            }
    }


    /// <summary>
    /// All three panels are hidden first so only the chosen one is visible. The units and boosts
    /// panels are redrawn from the definition every time they are selected.
    /// </summary>
    private void HandleOnSelectTab(DefenceInfoTabItem.Type type)
    {
        mainPanel.gameObject.SetActive(false);
        unitsPanel.gameObject.SetActive(false);
        boostsPanel.gameObject.SetActive(false);

        switch (type)
        {
            case DefenceInfoTabItem.Type.INFO:
                mainPanel.gameObject.SetActive(true);
                break;

            case DefenceInfoTabItem.Type.UNITS:
                unitsPanel.gameObject.SetActive(true);
                unitsPanel.DrawRows(param.placeable.definition as PlaceableDef);
                break;

            case DefenceInfoTabItem.Type.BOOSTS:
                boostsPanel.gameObject.SetActive(true);
                boostsPanel.Refresh(param.placeable.definition as PlaceableDef);
                break;
        }
    }


    private void HandleOnPlaceableLevelChanged()
    {
        ToggleBoostTabs();
    }


    protected void RefreshDisplay()
    {
        var building = CodexDefences.instance.Get(param.placeable.id);
        titleLabel.text = building.name.ToUpper();
        titleLabel.Commit();

        // The level is stored zero-based, so level 0 displays as "LEVEL 1".
        levelLabel.text = "LEVEL " + (param.placeable.level + 1);
        levelLabel.Commit();

        mainPanel.Init(param.placeable);
    }


    private void InitTabs()
    {
        var placeableDef = param.placeable.definition as PlaceableDef;
        // The units tab is wanted when any stat of the current level is UnitGen or UnitNest.
        var hasUnits =
            placeableDef.GetLevel().stats.Exists(obj =>
                obj.type == GenericStat.Type.UnitGen || obj.type == GenericStat.Type.UnitNest);

        if (!hasUnits)
        {
            // Without units, tab 1 is hidden and tab 2, the one ToggleBoostTabs controls, moves
            // into its slot. Start is then called again on tab 2 after the move.
            tabManager.tabs[1].gameObject.SetActive(false);
            tabManager.tabs[2].gameObject.transform.localPosition = tabManager.tabs[1].gameObject.transform.localPosition;
            tabManager.tabs[2].Start();
        }

        ToggleBoostTabs();
        tabManager.SelectTabByType(DefenceInfoTabItem.Type.INFO);
        // The INFO panel is also activated directly, so the panels match the selected tab from the
        // start.
        HandleOnSelectTab(DefenceInfoTabItem.Type.INFO);
    }


    private void ToggleBoostTabs()
    {
        // Tab 2 is shown only when the current level has at least one boost slot.
        if (param.placeable.levelInfo.GetBoostSlots() > 0)
            tabManager.tabs[2].gameObject.SetActive(true);
        else
            tabManager.tabs[2].gameObject.SetActive(false);
    }


    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
        param = parameters as DefenceInfoMenuParams;
        // These subscriptions are removed in ProcessClose, not in Disable, so they last for the
        // whole open period.
        param.placeable.definition.onLevelUpdated += HandleOnPlaceableUpdated;
        param.placeable.definition.onUpdated += HandleOnPlaceableUpdated;

        RefreshDisplay();
        InitTabs();

        OnOpenComplete();
        yield break;
    }


    private void HandleOnPlaceableUpdated()
    {
        RefreshDisplay();
    }


    public override void ShowWindow()
    {
        var mv = mainUI.transform.localPosition;
        mv.x += 190;
        iTween.MoveFrom(mainUI.gameObject,
            iTween.Hash("time", 0.8f, "position", mv, "islocal", true, "easetype", iTween.EaseType.easeOutCubic));

        mainUI.gameObject.transform.localPosition = mv;
        base.ShowWindow();
    }

    protected override IEnumerator ProcessClose()
    {
        param.placeable.definition.onLevelUpdated -= HandleOnPlaceableUpdated;
        param.placeable.definition.onUpdated -= HandleOnPlaceableUpdated;

        if (param.onStartCloseFunc != null) param.onStartCloseFunc();

        var outPos = mainUI.transform.localPosition;
        outPos.x += 190;

        iTween.MoveTo(mainUI.gameObject,
            iTween.Hash("time", 0.5f, "position", outPos, "islocal", true, "easetype", iTween.EaseType.easeInSine));
        // Waits 0.6 s, longer than the 0.5 s slide, so the window is off to the side before the
        // base close runs.
        yield return new WaitForSeconds(0.6f);
        yield return base.ProcessClose();
    }
}
