/*
 * Swaps the promo icon between its on and off sprites to match the current promo's button state,
 * changing the sprite only when that state changes.
 */
using UnityEngine;
using Client;

public class CurrentPromoInfo : MonoBehaviour
{
	public InputElement inputElement;
	public GeekSprite icon;
    private int curPromoButtonState = -1;

    public void Refresh()
    {
        var promo = ClientManager.client.currentPromo;

        if (promo.button_state != curPromoButtonState)
        {
            // A state of 1 picks the on sprite; any other value picks off.
            icon.SwapSprite(new GeekSpriteReference("_UISpritesManager", (promo.button_state == 1 ? "icon_dcp_promo_on" : "icon_dcp_promo_off")));
            curPromoButtonState = promo.button_state;
        }
    }
}
