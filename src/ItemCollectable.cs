/*
 * Collectable that shows an item's icon on two mesh renderers. The texture is loaded from
 * Resources at the path ItemInfo returns for the item id; an empty path hides both renderers
 * instead.
 */
using UnityEngine;
using Client.Data.Codex;

public class ItemCollectable : Collectable
{
	public MeshRenderer icon1;
	public MeshRenderer icon2;
	
	public override void Init(DropItem dropItem)
	{
		base.Init(dropItem);
		string res = ItemInfo.GetIconSprite(dropItem.itemId);
		if (res.Length == 0) {
			icon1.gameObject.SetActive(false);
			icon2.gameObject.SetActive(false);
		}
		else {
			icon1.material.mainTexture = Resources.Load(res) as Texture2D;
			icon2.material.mainTexture = Resources.Load(res) as Texture2D;
		}
	}
}
