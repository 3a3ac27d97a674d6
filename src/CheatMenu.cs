/*
 * Debug window whose buttons grant the player fixed amounts of gold, crystal or XP. Each grant is
 * a command submitted through the user data, with a log line that names the Cheat menu as the
 * source.
 */
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using UnityEngine;

public class CheatMenu : Window2
{
    public InputElement closeButton;
    public InputElement goldButton;
    public InputElement crystalButton;
    public InputElement xpButton;
    public InputElement mineButton;
    
    protected override void Enable()
    {
        closeButton.inputAction += HandleinputAction;
        goldButton.inputAction += HandleinputAction;
        crystalButton.inputAction += HandleinputAction;
        xpButton.inputAction += HandleinputAction;
		mineButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
    }
    
    protected override void Disable()
    {
        closeButton.inputAction -= HandleinputAction;
        goldButton.inputAction -= HandleinputAction;
        crystalButton.inputAction -= HandleinputAction;
        xpButton.inputAction -= HandleinputAction;
		mineButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
    }
    
    /// <summary>
    /// Every callback first cancels all pending camera inputs, whatever the action; only DOWN then
    /// triggers a button's effect.
    /// </summary>
    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
		GlobalCameraInputHandler.CancelAllInputs();
        if (action == InputElement.InputAction.DOWN)
        {
            if (element == closeButton)
            {
				CloseSelf();
            }
            else if(element == goldButton)
            {
                // Each press grants a fixed amount: 200 gold, 100 crystal or 50 XP. The amount
                // also goes into the log text, for example "Gained 200 Gold from the Cheat menu".
                int amount = 200;
                ClientManager.client.userData.SubmitCommand(new CollectGoldCommand(){amount = amount, log = "Gained " + amount + " Gold from the Cheat menu"});
            }
            else if(element == crystalButton)
            {
                int amount = 100;
                ClientManager.client.userData.SubmitCommand(new CollectCrystalCommand(){amount = amount, log = "Gained " + amount + " Crystal from the Cheat menu"});
            }
            else if(element == xpButton)
            {
                int amount = 50;
                ClientManager.client.userData.SubmitCommand(new EarnXPCommand(){amount = amount, log = "Gained " + amount + " XP from the Cheat menu"});
            }
        }
    }
    
    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {        
        OnOpenComplete();
        yield break;
    }
}
