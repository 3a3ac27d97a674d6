/*
 * Switches the button's three-part background between the gold sprites when the requirement is met
 * and the locked sprites otherwise, all taken from the _UISpritesManager collection.
 */
using UnityEngine;

public class MageTowerEnchantButton : MonoBehaviour {

    public InputElement inputElement;
    public GeekSprite leftSprite;
    public GeekSprite middleSprite;
    public GeekSprite rightSprite;

    /// <summary>
    /// Each call swaps all three parts, so left, middle and right always show the same state.
    /// </summary>
    public void Refresh(bool isReqMet) {
        if (isReqMet) {
            leftSprite.SwapSprite(new GeekSpriteReference("_UISpritesManager", "button_gold_left"));
            middleSprite.SwapSprite(new GeekSpriteReference("_UISpritesManager", "button_gold_middle"));
            rightSprite.SwapSprite(new GeekSpriteReference("_UISpritesManager", "button_gold_right"));
        } else {
            leftSprite.SwapSprite(new GeekSpriteReference("_UISpritesManager", "button_locked_left"));
            middleSprite.SwapSprite(new GeekSpriteReference("_UISpritesManager", "button_locked_middle"));
            rightSprite.SwapSprite(new GeekSpriteReference("_UISpritesManager", "button_locked_right"));
        }
    }
}
