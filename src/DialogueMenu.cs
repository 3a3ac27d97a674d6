/*
 * Shows one line of character dialogue. ProcessOpen takes a LexiconDialogue plus layout options
 * from its params. It toggles the background, anchors the main panel with the requested alignment
 * and nudges its position. It then loads the speaker's name and portrait and sets the body and
 * button text. The single button closes the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Client;
using Client.Data;
using Client.Data.Codex;

public class DialogueMenuParams : Window2Params
{
	public LexiconDialogue dialogue;
    public ScaleAlignment alignment;
    public bool isAutoComplete;
    public bool showBackground;
}

public class DialogueMenu : Window2
{
	public GameObject mainPanel;
	public MeshRenderer characterIcon;
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh bodyLabel;
	public InputElement button1;
	public tk2dTextMesh button1Label;

    public Light headLight;
	
	private DialogueMenuParams param;

	public DialogueMenu()
	{
	
	}
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void Start()
	{
        base.Start();
	}

    protected override void Enable()
	{		
		button1.inputAction += HandleinputAction;
        background.inputAction += HandleinputAction;
	}
	
	protected override void Disable()
	{
		button1.inputAction -= HandleinputAction;
        background.inputAction -= HandleinputAction;
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.DOWN)
		{	
			if (element == button1)
			{
                CloseSelf();
			}
		}
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		param = parameters as DialogueMenuParams;

        background.gameObject.SetActive(param.showBackground);

        // A new InterfaceAlignment is added on every open. The ScaleInterface is then told to
        // apply alignments and refresh before the panel position is read and adjusted below.
        InterfaceAlignment align = mainPanel.AddComponent<InterfaceAlignment>();
        align.scaleAlignment = param.alignment;
        GetComponentInChildren<ScaleInterface>().ApplyInterfaceAlignments();
        GetComponentInChildren<ScaleInterface>().ForceUpdate();

        // make small adjustments
        Vector3 pos = mainPanel.transform.localPosition;
        // These offsets are applied after alignment. Top-centre moves the panel to y -23,
        // bottom-centre moves it to y 23, and centre resets both x and y to 0 and the scale to
        // one. Other alignments keep the aligned position.
        if (align.scaleAlignment == ScaleAlignment.TOP_CENTER)
        {
            pos.y = -23;
        }
        else if (align.scaleAlignment == ScaleAlignment.BOTTOM_CENTER)
        {
            pos.y = 23;
        }
        else if (align.scaleAlignment == ScaleAlignment.CENTER)
        {
            pos.x = 0;
            pos.y = 0;
            mainPanel.transform.localScale = Vector3.one;
        }
        mainPanel.transform.localPosition = pos;

		PersonInfo person = CodexPersons.instance.GetPerson(param.dialogue.personId);

		titleLabel.text = person.name.ToUpper();
		titleLabel.Commit();
		
		// sharedMaterial is the material shared by every renderer that uses it, so this texture
		// and alpha change reach all of them. A failed load falls back to the icon_unknown
		// texture.
		characterIcon.sharedMaterial.mainTexture = Resources.Load(person.GetIcon()) as Texture2D;
		
		if(characterIcon.sharedMaterial.mainTexture == null)
		{
			characterIcon.sharedMaterial.mainTexture = Resources.Load("icon_unknown") as Texture2D;
            
		}

        characterIcon.sharedMaterial.SetFloat("_Alpha", 1f);

		bodyLabel.text = param.dialogue.text.ProcessGameText();
		bodyLabel.Commit();

		if (param.dialogue.button.Length > 0)
		{
			button1Label.text = param.dialogue.button.ToUpper();
			button1Label.Commit();
		}
		else
		{
			button1.gameObject.SetActive(false);
		}

        OnOpenComplete();

        yield break;
	}

	public override void ShowWindow ()
	{
		base.ShowWindow();
	}

	public delegate void ClickAction();
}
