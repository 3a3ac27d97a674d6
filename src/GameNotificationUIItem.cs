/*
 * Builds one notification row: an icon chosen by notification type, the message in upper case, and
 * a background stretched to fit the text. Item, boost and enchantment notifications that carry a
 * payload get their own icon prefab, placed where the standard sprite is, and the sprite is then
 * hidden. Other types, and those three without a payload, show a named sprite. Init sets startTime
 * at its end, and GameNotificationUI reads it to expire the row.
 */
using UnityEngine;

public class GameNotificationUIItem : MonoBehaviour
{
	public GeekSprite icon;
	public GeekSprite background;
	public tk2dTextMesh titleLabel;
	public float startTime;
	public GameObject inventoryItemIcon;
	public GameObject boostIcon;
	public GameObject enchantmentIcon;
	
	private GameNotification notification;

	public void Init(GameNotification notification) {
		this.notification = notification;

		bool shouldSpriteBeActive = true;
	
		// Types not listed below, and item, boost or enchantment notifications whose payload is
		// null, keep this default sprite.
		string spriteName = "icon_info";
		switch (notification.type) {
		case GameNotification.Type.Gold: spriteName = "icon_gold"; break;
		case GameNotification.Type.Mail: spriteName = "icon_mail_unread"; break;
		case GameNotification.Type.HeroXP: spriteName = "icon_xp"; break;
		case GameNotification.Type.Crystal: spriteName = "icon_crystal"; break;
		case GameNotification.Type.ArcliteShard: spriteName = "icon_arcliteshard"; break;
		case GameNotification.Type.NewMission: spriteName = "icon_quest"; break;
		case GameNotification.Type.Item:
			if (notification.item != null) {
				GameObject itemIcon = Instantiate(inventoryItemIcon) as GameObject;
				itemIcon.transform.parent = transform;
				itemIcon.transform.localPosition = icon.transform.localPosition;
				// The spawned icon takes the sprite's place at half scale.
				itemIcon.transform.localScale = Vector3.one * 0.5f;
				InventoryItemIcon invIcon = itemIcon.GetComponent<InventoryItemIcon>();
				invIcon.Init(InventoryItemIcon.Mode.ICON, notification.item);
				// Passing true includes inactive children, so every part of the spawned icon ends
				// up on this row's layer.
				foreach (Transform t in invIcon.gameObject.GetComponentsInChildren<Transform>(true)) {
					t.gameObject.layer = gameObject.layer;
				}
				shouldSpriteBeActive = false;
			}
			break;
		case GameNotification.Type.Boost:
			if (notification.boost != null) {
				GameObject b = Instantiate(boostIcon) as GameObject;
				b.transform.parent = transform;
				b.transform.localPosition = icon.transform.localPosition;
				b.transform.localScale = Vector3.one * 0.5f;
				BoostIcon bi = b.GetComponent<BoostIcon>();
				bi.Init(0, notification.boost, BoostIcon.Mode.HEADER);
				foreach (Transform t in bi.gameObject.GetComponentsInChildren<Transform>(true)) {
					t.gameObject.layer = gameObject.layer;
				}
				shouldSpriteBeActive = false;
			}
			break;
		case GameNotification.Type.Enchantment:
			if (notification.enchantment != null) {
				GameObject e = Instantiate(enchantmentIcon) as GameObject;
				e.transform.parent = transform;
				e.transform.localPosition = icon.transform.localPosition;
				e.transform.localScale = Vector3.one * 0.5f;
				EnchantmentIcon ei = e.GetComponent<EnchantmentIcon>();
				ei.Init(notification.enchantment, EnchantmentIcon.Mode.STATIC);
				foreach (Transform t in ei.gameObject.GetComponentsInChildren<Transform>(true)) {
					t.gameObject.layer = gameObject.layer;
				}
				shouldSpriteBeActive = false;
			}
			break;
		}

		if (shouldSpriteBeActive) {
			icon.SwapSprite(new GeekSpriteReference("_IconSpritesManager", spriteName));
		}
		else {
			icon.gameObject.SetActive(false);
		}
		
		titleLabel.text = notification.message.ToUpper();
		// The text is committed before the width is measured so that the mesh bounds read below
		// reflect the new text.
		titleLabel.Commit();

		startTime = Time.time;

		// The width grows with the text, so a mesh whose right edge is at x 10 gives 67 + 10 × 5.5
		// = 122.
		background.config.scaleX = 67f + titleLabel.GetComponent<MeshFilter>().sharedMesh.bounds.max.x * 5.5f;
		background.RegenerateMesh();
	}
}
