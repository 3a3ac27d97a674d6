/*
 * Shows the rewards for clearing a region's scouts and pays the gold when the window opens, not
 * when the button is pressed. The region name comes from CodexWorld via the params, and the trophy
 * and gold amounts come from static GameSceneSettings fields.
 */
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;
using UnityEngine;

public class ClearedScoutsMenuParams : Window2Params
{
    public string regionId;
}

public class ClearedScoutsMenu : Window2
{	
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh bodyLabel;
	
    //widgets
    public InputElement scoutButton;
    public tk2dTextMesh goldLabel;
    public tk2dTextMesh trophiesLabel;
    
    private ClearedScoutsMenuParams param;
    
    protected override void Enable()
    {
        scoutButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
    }
    
    protected override void Disable()
    {
        scoutButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
    }
    
    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        if (action == InputElement.InputAction.DOWN)
        {
            // The scout button only closes the window, because the reward was already submitted in
            // ProcessOpen.
            if (element == scoutButton)
            {
				CloseSelf();
            }
        }
    }
    
    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
		// parameters must be a ClearedScoutsMenuParams whose regionId is known to CodexWorld.
		param = parameters as ClearedScoutsMenuParams;
		
		RegionInfo region = CodexWorld.instance.GetRegion(param.regionId);
		bodyLabel.text = "You cleared " + region.name + " and won some rewards:";
		bodyLabel.Commit();
		
		trophiesLabel.text = GameSceneSettings.clearedScoutTrophies.ToString();
		trophiesLabel.Commit();
		
		goldLabel.text = GameSceneSettings.clearedScoutGoldToAward.ToString();
		goldLabel.Commit();
		
		// The gold label and this command both read the award before it is set to -1, so this
		// order must be kept.
		ClientManager.client.userData.SubmitCommand(new CollectGoldCommand(){amount = GameSceneSettings.clearedScoutGoldToAward, log="Collected " + GameSceneSettings.clearedScoutGoldToAward + " Gold for clearing scouts"});
		GameSceneSettings.clearedScoutGoldToAward = -1;
        OnOpenComplete();
        yield break;
    }
}
