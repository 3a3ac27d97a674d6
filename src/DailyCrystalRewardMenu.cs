/*
 * Shows the profile's daily crystal reward. Collect submits a CollectCrystalCommand for that
 * amount, marks the reward claimed on the profile and closes; Close dismisses the window without
 * claiming.
 */
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using UnityEngine;

public class DailyCrystalRewardMenu : Window2
{
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh subLabel;
	
    public InputElement closeButton;
    public InputElement collectButton;
    public tk2dTextMesh crystalLabel;
    
    protected override void Enable()
    {
        closeButton.inputAction += HandleinputAction;
        collectButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
    }
    
    protected override void Disable()
    {
        closeButton.inputAction -= HandleinputAction;
        collectButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
    }
    
    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        if (action == InputElement.InputAction.DOWN)
        {
            if (element == closeButton)
            {
				CloseSelf();
            }
            else if (element == collectButton)
            {
				CollectCrystals();
            }
        }
    }

	private void CollectCrystals()
    {
        // The amount is fetched from the profile again rather than taken from the label, and it is
        // read before ClaimDailyCrystalReward, so the command carries the value from before the
        // claim.
        int amount = ClientManager.client.userData.profile.GetDailyCrystalReward();

        //send collect command
        CollectCrystalCommand collectCrystalCmd = new CollectCrystalCommand();
        collectCrystalCmd.amount = amount;
        collectCrystalCmd.log = "Collected daily crystal reward";
        ClientManager.client.userData.SubmitCommand(collectCrystalCmd);

        ClientManager.client.userData.profile.ClaimDailyCrystalReward();
        
        CloseSelf();
    }
    
    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
        // Only displays the amount; nothing is claimed until Collect is pressed.
        int amount = ClientManager.client.userData.profile.GetDailyCrystalReward();
        crystalLabel.text = amount.ToString();
        crystalLabel.Commit();
        OnOpenComplete();
        yield break;
    }
}
