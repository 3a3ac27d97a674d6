/*
 * Guild info window with an info tab and a members tab. ProcessOpen gives both panels the alliance
 * from the params, selects the info tab and starts CheckUpdates. CheckUpdates refreshes the info
 * panel once a second while that panel is open, and ProcessClose stops the loop. The tab manager's
 * onSelectTab event drives OnSelectTab, which closes both panels and opens the chosen one.
 */
using UnityEngine;
using System.Collections;
using Client.Data.Codex;

public class GuildInfoMenuParams : Window2Params
{
    public Alliance alliance;
}

public class GuildInfoMenu : Window2
{	
	public GuildInfoTabManager tabManager;
	public GuildInfoInfoPanel infoPanel;
	public GuildInfoMembersPanel membersPanel;
	
    public InputElement closeButton;

	private GuildInfoMenuParams param;


	protected override void Enable ()
	{
		base.Enable ();
		
		tabManager.onSelectTab += new System.Action<GuildInfoTabItem.Type>(OnSelectTab);

		background.inputAction += new InputElement.OnInputAction(HandleinputAction);
		closeButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
	}
	
	protected override void Disable ()
	{
		base.Disable ();
		
		tabManager.onSelectTab -= new System.Action<GuildInfoTabItem.Type>(OnSelectTab);

		background.inputAction -= new InputElement.OnInputAction(HandleinputAction);
		closeButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		// While the hint arrow points at an input, every other input is ignored, so only the
		// hinted control responds.
		if (GlobalAssetManager.GetInstance().hintArrow.targetInput != null && GlobalAssetManager.GetInstance().hintArrow.targetInput != element)
		{
			return;	
		}
		
		
		if (action == InputElement.InputAction.UP)
		{
            if (element == closeButton)
            {
                CloseSelf();
            }
        }
    }
    
	private void OnSelectTab(GuildInfoTabItem.Type type)
	{
		// Both panels close first so that at most one stays open; a type with no case leaves
		// neither open.
		infoPanel.Close();
		membersPanel.Close();
		
		switch (type)
		{
		case GuildInfoTabItem.Type.INFO:
			infoPanel.Open();
			break;
		case GuildInfoTabItem.Type.MEMBERS:
			membersPanel.Open();
			break;
		}
	}

	protected override IEnumerator ProcessClose ()
	{
		// Stopping by name works only because ProcessOpen started the loop by name, so both must
		// use the same string.
		StopCoroutine("CheckUpdates");
		return base.ProcessClose ();
	}
	
	protected override IEnumerator ProcessOpen (Window2Params parameters)
    {
		param = parameters as GuildInfoMenuParams;
		
		InitPanels();

		StartCoroutine("CheckUpdates");

		return base.ProcessOpen(parameters);
	}
	
	protected void InitPanels()
	{
		// Each panel receives the alliance through CustomInit before its Init call.
		infoPanel.CustomInit( param.alliance );
		infoPanel.Init( this );

		membersPanel.CustomInit( param.alliance );
		membersPanel.Init( this );

		tabManager.SelectTabByType( GuildInfoTabItem.Type.INFO );
		// OnSelectTab is also called directly, so the panel state does not depend on whether
		// selecting the tab raises onSelectTab.
		OnSelectTab( GuildInfoTabItem.Type.INFO );
	}
	
	private IEnumerator CheckUpdates()
	{
		// Occaisionally check for updates
		while (true)
		{

			// Main Info has a countdown for some things, so refresh every second
			if (infoPanel.isOpen)
			{
				infoPanel.RefreshDisplay();
			}

			// Loops until ProcessClose stops it or the object goes away.
			yield return new WaitForSeconds(1.0f);
		}
	}
}
