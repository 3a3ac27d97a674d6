/*
 * Draws a region's name label on the map and marks finished expeditions there. Init sets colours
 * and the sizes and offsets that depend on the name length, using the region's unlock state at
 * that time. Refresh counts the player's active expeditions that are complete for this button's
 * regionId, and shows or hides a count badge with a green ping.
 */
using Client;
using Client.Data;
using Client.Data.Codex;
using UnityEngine;

public class RegionButton : MonoBehaviour
{
	public InputElement inputElement;
	public tk2dTextMesh nameLabel;
    public RegionInfo region;    
	public string regionId;
	public Transform mineLocation;
	public bool isUnlocked { get; private set; }
	public GeekSprite labelMiddle;
	public GeekSprite labelLeft;
	public GeekSprite labelRight;
	public GameObject expNotification;
	public NotificationIconPing notificationPing;
	public tk2dTextMesh expCountLabel;
	public GameObject enterIcon;
    
    public void Init(RegionInfo region)
    {
        this.region = region;
		// Unlock state is taken once here; it changes only when Init is called again.
		isUnlocked = region.isUnlocked;
		
		Color goldColor;
		if(isUnlocked){
			goldColor = Color.white;
		}
		else{
			// Locked regions get a dark, mostly transparent tint on all three label pieces.
			goldColor = new Color(0.12f, 0.12f, 0.12f, 0.25f);
		}
		this.labelMiddle.config.color = goldColor;
		this.labelLeft.config.color = goldColor;
		this.labelRight.config.color = goldColor;		
		// The middle piece widens by 12 per character of the name; a 5-letter name gives 20 + 60 =
		// 80.
		this.labelMiddle.config.scaleX = 20 + region.name.Length * 12;
		this.labelMiddle.RegenerateMesh();
		this.labelLeft.RegenerateMesh();
		this.labelRight.RegenerateMesh();
		
		Vector3 localPosition = expNotification.transform.localPosition;
		// The badge moves right with the name length, 8 + 0.5 per character, and the ping is
		// placed at the same spot.
		localPosition.x = 8 + region.name.Length * 0.5f;
		expNotification.transform.localPosition = localPosition;
		this.notificationPing.gameObject.transform.localPosition = localPosition;
		
		
        this.nameLabel.text = region.name.ToUpper();
		this.nameLabel.color = isUnlocked ? Color.white : new Color(1f, 1f, 1f, 0.3f);
        this.nameLabel.Commit();
		
		Vector3 enterIconOffset = enterIcon.transform.localPosition;
		// The enter icon follows the name too; a 5-letter name puts it at x 12.
		enterIconOffset.x = region.name.Length * 1.8f + 3f;
		enterIcon.transform.localPosition = enterIconOffset;
		
		enterIcon.SetActive(isUnlocked);
    }
	
	public Vector3 GetIconOffset()
	{
		// Only region "a" has an icon offset; every other id gets zero.
		switch (this.region.id){
			case "a":
				return new Vector3(28f,14f,-0.2f);
			default:
				return Vector3.zero;
		}
	}

	public void Refresh()
	{
		int count = 0;
		foreach(ExpeditionDef expDef in ClientManager.client.userData.missions.activeExpeditions){
			// This matches on the regionId field, not region.id, so that field must be set to link
			// the button to expeditions.
			if(expDef.GetInfo().regionId == regionId && expDef.IsComplete()){
				count ++;
			}
		}
		if(count > 0){
			expNotification.SetActive(true);
			this.expCountLabel.text = count.ToString();
			expCountLabel.Commit();
			notificationPing.StartPing(Color.green);
		}else{
			expNotification.SetActive(false);
			notificationPing.StopPing();
		}
	}
}
