/*
 * Shows a bouncing icon for the player's daily reward, loading the reward item's texture from
 * Resources.
 */
using UnityEngine;
using Client;
using Client.Data.Codex;
using System;

public class DailyRewardButton : MonoBehaviour {

	public InputElement inputElement;
	public MeshRenderer icon;

	private void Awake() {
		icon.gameObject.SetActive(false);
	}

	public void CheckDailyReward() {
		// When logged out, the icon keeps whatever state it had.
		if(!ClientManager.client.isLoggedIn)
		{
			return;
		}

		int dailyReward = ClientManager.client.userData.profile.GetDailyReward();
		if(dailyReward > 0)
		{
			// The texture is loaded and the tween started only when the icon turns on, not on
			// every check while it is already shown.
			if(!icon.gameObject.activeInHierarchy)
			{
				icon.gameObject.SetActive(true);
				string imagePath = ItemInfo.GetIconSprite(dailyReward);
				icon.material.mainTexture = Resources.Load(imagePath) as Texture2D;
				if(icon.material.mainTexture == null) {
					// If the item's icon path gives no texture, "icon_unknown" is used instead.
					icon.material.mainTexture = Resources.Load("icon_unknown") as Texture2D;
				}

				//let the bouncing commence
				if(iTween.Count(gameObject) == 0) {
					iTween.MoveBy( gameObject, iTween.Hash(	"time", 1f,
														"amount", Vector3.up * 1,
														"easetype", iTween.EaseType.easeInOutSine,
														"looptype", iTween.LoopType.pingPong));
				}
			}
		}
		else
		{
			icon.gameObject.SetActive(false);
		}
	}

}
