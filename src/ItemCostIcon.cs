/*
 * Shows one cost entry: item-type costs swap the sprite to that item's icon, and an amount label
 * appears only when more than one is needed.
 */
using UnityEngine;
using Client.Data;
using Codex = Client.Data.Codex;
using Client.Data.Codex;

public class ItemCostIcon : MonoBehaviour {
	public InputElement inputElement;
	public tk2dTextMesh amountLabel;
	public GeekSprite geekSprite;

	public Codex.Cost cost;

	public void Set (Codex.Cost cost) {
		this.cost = cost;
		if (cost.type == Codex.Cost.Type.Item) {
			geekSprite.SwapSprite(new GeekSpriteReference("_IconSpritesManager", Codex.ItemInfo.GetIconSprite(cost.targetId)));
		}
		// For example, an amount of 3 shows "X3", and an amount of 1 or less hides the label.
		if (cost.amount > 1) {
			amountLabel.gameObject.SetActive (true);
			amountLabel.text = "X" + cost.amount.ToString ();
			amountLabel.Commit ();
		} else {
			amountLabel.gameObject.SetActive(false);
		}
	}
}
