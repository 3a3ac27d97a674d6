/*
 * Lets an editor rearrange the terrain sections of a defence. One label lists the defence's
 * current section ids and marks a cursor. A second label cycles through candidate ids from
 * newSections. Buttons insert the candidate at the cursor or remove the section under it.
 * ProcessOpen takes the sections list from the passed defence itself, so every insert and removal
 * changes that defence's own list. Confirming hands this list to the caller's doFunc with a false
 * or true flag, depending on which confirm button was pressed, then closes. Export serialises the
 * scene's current defence to JSON and opens a send window over this one.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Client.Data;

public class LocationEditMenu : Window2
{
    public InputElement closeButton;
    public InputElement removeButton;

    public InputElement addButton;
    public InputElement confirmButton;
    public InputElement confirmWithRemoveButton;

    public InputElement exportButton;

    public tk2dTextMesh existingSectionLabel;
    public InputElement scrollExistingLeftButton;
    public InputElement scrollExistingRightButton;

    public tk2dTextMesh newSectionLabel;
    public InputElement scrollNewLeftButton;
    public InputElement scrollNewRightButton;

    /// <summary>
    /// Set in ProcessOpen; when its doFunc is null, either confirm button only closes the window.
    /// </summary>
    private LocationEditMenuParams param;

    private List<TerrainSectionDef> existingSections = new List<TerrainSectionDef>();
    /// <summary>
    /// Cursor into existingSections, ranging from 0 to Count inclusive; the value Count is the
    /// empty slot after the last section, where an add appends.
    /// </summary>
    private int existingIndex = 0;

    private int newSectionIndex = 0;
    /// <summary>
    /// Candidate section ids; must hold at least one entry, since ScrollNewSections and
    /// AddNewSection index it directly.
    /// </summary>
    public List<string> newSections;

    protected override void Enable()
    {
        closeButton.inputAction += HandleinputAction;
        background.inputAction += HandleinputAction;
        confirmButton.inputAction += HandleinputAction;
        scrollExistingRightButton.inputAction += HandleinputAction;
        scrollExistingLeftButton.inputAction += HandleinputAction;
        scrollNewLeftButton.inputAction += HandleinputAction;
        scrollNewRightButton.inputAction += HandleinputAction;
        removeButton.inputAction += HandleinputAction;
        addButton.inputAction += HandleinputAction;
        confirmWithRemoveButton.inputAction += HandleinputAction;
        exportButton.inputAction += HandleinputAction;


    }

    protected override void Disable()
    {
        closeButton.inputAction -= HandleinputAction;
        background.inputAction -= HandleinputAction;
        confirmButton.inputAction -= HandleinputAction;
        scrollExistingRightButton.inputAction -= HandleinputAction;

        scrollExistingLeftButton.inputAction -= HandleinputAction;

        scrollNewLeftButton.inputAction -= HandleinputAction;
        scrollNewRightButton.inputAction -= HandleinputAction;
        removeButton.inputAction -= HandleinputAction;
        addButton.inputAction -= HandleinputAction;
        confirmWithRemoveButton.inputAction -= HandleinputAction;
        exportButton.inputAction -= HandleinputAction;
    }

    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        // Runs for every action reported by any subscribed element, before the DOWN check.
        GlobalCameraInputHandler.CancelGUICameraInputs();

        if (action == InputElement.InputAction.DOWN)
        {
            if (element == closeButton)
            {
                CloseSelf();
            }
            else if (element == confirmButton)
            {
                if (param.doFunc != null)
                {
                    param.doFunc(existingSections, false);
                }

                CloseSelf();
            }
            else if (element == confirmWithRemoveButton)
            {
                if (param.doFunc != null)
                {
                    param.doFunc(existingSections, true);
                }

                CloseSelf();
            }
            else if (element == exportButton)
            {
                // Exports the defence held by GameSceneManager, not param.defence.
                string data = GameSceneManager.instance.GetDefence().data.ConvertToJSON();
                WindowManager2.GetInstance().OpenWindowOverlay<SendLocationMenu>(new SendLocationMenuParams() { data = data });
            }
            else if (element == removeButton)
            {
                RemoveSection();
            }
            else if (element == scrollExistingLeftButton)
            {
                ScrollExistingSections(-1);
            }
            else if (element == scrollExistingRightButton)
            {
                ScrollExistingSections(1);
            }
            else if (element == scrollNewLeftButton)
            {
                ScrollNewSections(-1);
            }
            else if (element == scrollNewRightButton)
            {
                ScrollNewSections(1);
            }
            else if (element == addButton)
            {
                AddNewSection();
            }
        }
    }



    private void RemoveSection()
    {
        // Nothing is removed when the cursor sits on the end slot (index == Count), but the label
        // is still redrawn.
        if (existingIndex < existingSections.Count)
        {
            existingSections.RemoveAt(existingIndex);
        }
        // A zero change only redraws; after a removal the cursor keeps its index, so it now points
        // at the following section or at the end slot.
        ScrollExistingSections(0);
    }

    private void ScrollExistingSections(int change)
    {
        existingIndex += change;

        // Wraps across Count + 1 positions: stepping left from 0 lands on the end slot, and
        // stepping right from the end slot lands on 0.
        if (existingIndex < 0)
        {
            existingIndex = existingSections.Count;
        }
        else if (existingIndex > existingSections.Count)
        {
            existingIndex = 0;
        }

        // For sections A,B this builds "A,[B]" with cursor 1 and "A,B[]" with cursor 2; an empty
        // list shows just "[]".
        string name = string.Empty;
        for (int i = 0; i < existingSections.Count; i++ )
        {
            if (name.Length > 0)
                name += ",";

            if (i == existingIndex)
                name += "[";

            name += existingSections[i].id;

            if (i == existingIndex)
                name += "]";
        }

        if (existingIndex == existingSections.Count)
            name += "[]";


        existingSectionLabel.text = name;
        existingSectionLabel.Commit();
    }

    private void ScrollNewSections(int change)
    {
        newSectionIndex += change;
        // Unlike the existing list there is no end slot, so this index wraps over 0..Count-1.
        if (newSectionIndex < 0)
        {
            newSectionIndex = newSections.Count - 1;
        }
        else if (newSectionIndex >= newSections.Count)
        {
            newSectionIndex = 0;
        }

        newSectionLabel.text = newSections[newSectionIndex];
        newSectionLabel.Commit();
    }

    private void AddNewSection()
    {
        Debug.Log("--existingIndex:" + existingIndex);
        // List.Insert accepts index == Count, so adding at the end slot appends. Afterwards the
        // cursor points at the new section: cursor 0 on [A] plus X gives "[X],A".
        existingSections.Insert(existingIndex, new TerrainSectionDef() { id = newSections[newSectionIndex] });
        ScrollExistingSections(0);
    }







    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
        param = parameters as LocationEditMenuParams;
        // Refers to the defence's own list, so edits stay in it even if the window is closed
        // without confirming.
        existingSections = param.defence.data.sections;


        // Draws both labels with the current cursors before the window reports itself open.
        ScrollExistingSections(0);
        ScrollNewSections(0);



        OnOpenComplete();
        yield break;
    }
}
