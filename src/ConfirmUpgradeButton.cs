/*
 * Shows an upgrade button as gold or locked, and its cost as gold or grey.
 */
using UnityEngine;

public class ConfirmUpgradeButton : MonoBehaviour {
	public InputElement inputElement;
	public GeekSprite leftSprite;
	public GeekSprite middleSprite;
	public GeekSprite rightSprite;
	public tk2dTextMesh costLabel;

	public void Refresh(bool isReqMet, bool canAfford)
	{
		// The three sprite pieces always switch together, while the cost colour depends only on
		// canAfford.
		leftSprite.SwapSprite(new GeekSpriteReference("_UISpritesManager", isReqMet ? "button_gold_left" : "button_locked_left"));
		middleSprite.SwapSprite(new GeekSpriteReference("_UISpritesManager", isReqMet ? "button_gold_middle" : "button_locked_middle"));
		rightSprite.SwapSprite(new GeekSpriteReference("_UISpritesManager", isReqMet ? "button_gold_right" : "button_locked_right"));

		costLabel.color = canAfford ? GameColours.GOLD : Color.gray;
		costLabel.Commit();
	}
}
