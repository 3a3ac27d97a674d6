/*
 * Offers three ally purchases and queues the chosen one. Each AllyPurchaseButton shares the
 * window's input handler. A press on one adds a purchase entry with the user's id and that
 * button's purchase id to FreezerStoreManager. The promo text depends on the user's guardianPromo
 * value.
 */
using UnityEngine;
using Client;
using Client.Data.Codex;
using System.Collections.Generic;
using System.Collections;

public class LorianAllyMenu : Window2
{
    public InputElement closeButton;

    public List<AllyPurchaseButton> buttons;

    public tk2dTextMesh promoLabel;

    protected override void Enable()
    {
        closeButton.inputAction += HandleinputAction;

        foreach (AllyPurchaseButton allyPuchase in buttons)
        {
            allyPuchase.inputElement.inputAction += HandleinputAction;
        }

        background.inputAction += HandleinputAction;
    }

    protected override void Disable()
    {
        closeButton.inputAction -= HandleinputAction;

        foreach (AllyPurchaseButton allyPuchase in buttons)
        {
            allyPuchase.inputElement.inputAction -= HandleinputAction;
        }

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

            // Stops at the first button whose input element matches, so one press queues at most
            // one purchase.
            foreach (AllyPurchaseButton allyPuchase in buttons)
            {
                if (allyPuchase.inputElement == element)
                {
                    FreezerStoreManager.Add(new PurchaseRequest.PurchaseInfo(ClientManager.client.User._id, allyPuchase.allyPurchaseInfo.purchaseId));
                    break;
                }
            }
        }
    }

    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
        // Only the first three buttons are initialised, from the first three ally purchases, so
        // both lists need at least three entries.
        buttons[0].Init(CodexGeneral.instance.GetAllyPurchases()[0]);
        buttons[1].Init(CodexGeneral.instance.GetAllyPurchases()[1]);
        buttons[2].Init(CodexGeneral.instance.GetAllyPurchases()[2]);

        // Only a value of 1 selects the development message; any other value shows the bonus
        // message.
        if (ClientManager.client.User.guardianPromo == 1)
        {
            promoLabel.text = "Become a Lorian Guardian and support development of game. Help us make more defences, more armor, more weapons!";
        }
        else
        {
            promoLabel.text = "Become a Lorian Guardian and collect these special in-game bonuses!";
        }
        promoLabel.Commit();

        OnOpenComplete();
        yield break;
    }
}
