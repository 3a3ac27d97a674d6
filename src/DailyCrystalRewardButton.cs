/*
 * Shows a bouncing crystal icon when a logged-in player of level id 3 or higher has a daily
 * crystal reward above zero.
 */
using UnityEngine;
using Client;
using System;

public class DailyCrystalRewardButton : MonoBehaviour {

	public InputElement inputElement;
	public GeekSprite icon;

	private void Awake() {
		icon.gameObject.SetActive(false);
	}

	public void CheckDailyReward() {
		//set icon off
		icon.gameObject.SetActive(false);

		if(!ClientManager.client.isLoggedIn) {
			return;
		}

		if(ClientManager.client.userData.resources.xpStatus.currentLevel.id < 3)
		{
			return;
		}


		int dailyReward = ClientManager.client.userData.profile.GetDailyCrystalReward();
		if(dailyReward > 0) {
			icon.gameObject.SetActive(true);

			// A new bob tween starts only when none is running on this object, so repeated checks
			// don't stack motion.
			if(iTween.Count(gameObject) == 0) {
				iTween.MoveBy(gameObject, iTween.Hash("time", 1f,
									  "amount", Vector3.up * 1,
									  "easetype", iTween.EaseType.easeInOutSine,
									  "looptype", iTween.LoopType.pingPong));
			}
		}
	}

}
