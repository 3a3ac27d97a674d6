/*
 * Lets the player buy a timed shield for a gold mine defence with crystals. ProcessOpen reads the
 * shield list from CodexGeneral, fills one ShieldButton per shield in order, and writes the
 * current shield state into the body text. A button press goes through HandleinputAction to
 * BuyShield. BuyShield either spends the crystals, adds the shield length to the defence, posts a
 * notification and closes, or opens the not-enough-crystal overlay with the shortfall.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Client;
using Client.Data;
using Client.Data.Codex;

public class MyDefenceShieldMenuParams : Window2Params {
    public UserDefenceDef defence;
}

public class MyDefenceShieldMenu : Window2 {
    public InputElement closeButton;
    public tk2dTextMesh bodyLabel;
    public List<ShieldButton> shieldButtons;

    private MyDefenceShieldMenuParams param;

    protected override void Enable() {
        closeButton.inputAction += HandleinputAction;
        background.inputAction += HandleinputAction;

        foreach (ShieldButton b in shieldButtons) {
            b.inputElement.inputAction += HandleinputAction;
        }
    }

    protected override void Disable() {
        closeButton.inputAction -= HandleinputAction;
        background.inputAction -= HandleinputAction;

        foreach (ShieldButton b in shieldButtons) {
            b.inputElement.inputAction -= HandleinputAction;
        }
    }

    /// <summary>
    /// Camera input is cancelled for every action that reaches this handler, before the DOWN check,
    /// including actions that are not presses.
    /// </summary>
    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input) {
        GlobalCameraInputHandler.CancelAllInputs();
        if (action == InputElement.InputAction.DOWN) {
            if (element == closeButton) {
                CloseSelf();
            } else {
                foreach (ShieldButton b in shieldButtons) {
                    if (element == b.inputElement) {
                        BuyShield(b);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Precondition: shieldInfo.costs holds a Crystal entry, because List.Find returns null when
    /// none matches and reading amount would then throw. Only the first Crystal entry found is
    /// used.
    /// </summary>
    private void BuyShield(ShieldButton but) {
        ShieldInfo shieldInfo = but.shieldInfo;
        int crystalCost = shieldInfo.costs.Find(delegate(Client.Data.Codex.Cost obj) {
            return obj.type == Cost.Type.Crystal;
        }).amount;

        if (ClientManager.client.userData.resources.crystal.CanSpend(crystalCost)) {
            ClientManager.client.userData.SubmitCommand(new SpendCrystalCommand {
                amount = crystalCost,
                log = "Spent " + crystalCost + " Crystal to buy a Shield"
            });

            // The shield length is added only after the spend command is submitted, and the window
            // closes right after the notification, so one press buys one shield.
            param.defence.AddShield(shieldInfo.length);
            GameNotificationManager.instance.AddNotification(new GameNotification {
                type = GameNotification.Type.Shield,
                message = "Your " + param.defence.GetName() + " is protected for " + shieldInfo.length.FormatTimeLeft(),
                date = MongoDate.NowUTC
            });

            CloseSelf();
        } else {
            // The shortfall is the cost minus the crystals held: 120 needed with 80 held gives 40.
            string crystalAction = "buy the " + shieldInfo.name;
            WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<NotEnoughCrystal2Menu>(new NotEnoughCrystal2MenuParams {
                crystalAction = crystalAction,
                crystalNeeded = crystalCost - ClientManager.client.userData.resources.crystal.GetAmount()
            });
        }


    }

    protected override IEnumerator ProcessOpen(Window2Params parameters) {
        param = parameters as MyDefenceShieldMenuParams;

        if (param.defence.IsShielded()) {
            bodyLabel.text = "Your current shield will last for " + param.defence.GetShieldTimeLeft().FormatTimeLeft();
        } else {
            bodyLabel.text = "Buy a shield to protect your gold mine from attack";
        }
        bodyLabel.Commit();

        List<ShieldInfo> shields = Client.Data.Codex.CodexGeneral.instance.GetShields();
        Debug.Log("----shields:" + shields.Count);
        // Buttons are matched to shields by index, so shieldButtons must have at least as many
        // entries as GetShields returns; any extra buttons are not initialised.
        for (int i = 0; i < shields.Count; i++) {
            shieldButtons[i].Init(shields[i]);
        }

        TrackingManager.Track("ShieldWindow");
        TrackingManager.TrackGAEvent("UI", "View Shield");
        OnOpenComplete();
        yield break;
    }
}
