/*
 * Shows an item's icon sprite from the icon sprite manager, or the "test" sprite when no item is
 * set. SetItem stores the item and redraws it.
 */
using UnityEngine;
using Client.Data;
using Client.Data.Codex;

public class GameItemIcon : MonoBehaviour
{
	public InputElement inputElement;
	public GeekSprite sprite;

	public ItemDef itemDef {
		get;
		private set;
	}

	public void Init(bool isActive) {
		gameObject.SetActive(isActive);
	}

	public void SetItem(ItemDef itemDef) {
		this.itemDef = itemDef;

		Refresh();
	}

	public void Refresh() {
		if (itemDef != null) {
			sprite.SwapSprite(new GeekSpriteReference("_IconSpritesManager", ItemInfo.GetIconSprite(itemDef)));
		}
		else {
			sprite.SwapSprite(new GeekSpriteReference("_IconSpritesManager", "test"));
		}
	}
}
