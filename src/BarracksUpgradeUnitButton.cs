/*
 * A three-piece button. Refresh swaps its left, middle and right sprites together between the gold
 * and locked art in the UI sprite manager, depending on whether the requirement is met.
 */
using UnityEngine;




public class BarracksUpgradeUnitButton : MonoBehaviour {

	public InputElement inputElement;

	public GeekSprite leftSprite;

	public GeekSprite middleSprite;

	public GeekSprite rightSprite;



	public void Refresh(bool isReqMet) {

		leftSprite.SwapSprite(new GeekSpriteReference("_UISpritesManager", isReqMet ? "button_gold_left" : "button_locked_left"));

		middleSprite.SwapSprite(new GeekSpriteReference("_UISpritesManager", isReqMet ? "button_gold_middle" : "button_locked_middle"));

		rightSprite.SwapSprite(new GeekSpriteReference("_UISpritesManager", isReqMet ? "button_gold_right" : "button_locked_right"));

	}

}
