/*
 * Listens for game notifications while enabled and shows each one as an item stacked above the
 * last, sliding it in from 40 units to the left. Update destroys each item once more than 3
 * seconds have passed since the startTime its Init set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameNotificationUI : MonoBehaviour
{
	public GameObject itemPrefab;
	
	private List<GameNotificationUIItem> items = new List<GameNotificationUIItem>();

	private float gapY = 6.5f;

	private static float ITEM_DURATION = 3f;
	
	private void OnEnable() {
		GameNotificationManager.instance.onNewNotification += HandleonNewNotification;
		GameNotificationManager.instance.Activate();

		Vector3 pos = transform.localPosition;
		// Pins the panel at a local z of -11 each time it is enabled.
		pos.z = -11f;
		transform.localPosition = pos;
	}
	
	private void OnDisable() {
		// The manager instance may be null here, so unsubscribing and deactivating happen only
		// when it exists.
		if (GameNotificationManager.instance != null) {
			GameNotificationManager.instance.onNewNotification -= HandleonNewNotification;
			GameNotificationManager.instance.Deactivate();
		}
	}
	
	private void HandleonNewNotification(GameNotification notification) {
		StartCoroutine(CreateNotification(notification));
	}
	
	private IEnumerator CreateNotification(GameNotification notification) {
		GameObject item = Instantiate(itemPrefab) as GameObject;
		item.transform.parent = transform;
		// The first item sits at y 0 and each next one at the last item's y plus 6.5, so if the
		// last is at 13 the new one goes to 19.5.
		item.transform.localPosition = Vector3.zero + new Vector3(0f, items.Count > 0 ? items[items.Count - 1].transform.localPosition.y + gapY : 0f, 0f);
		item.transform.localRotation = Quaternion.identity;
		item.transform.localScale = Vector3.one;
		
		GameNotificationUIItem uiItem = item.GetComponent<GameNotificationUIItem>();
		uiItem.Init(notification);
		items.Add(uiItem);

		iTween.MoveFrom(item, iTween.Hash("time", 0.6f, "position", item.transform.localPosition - new Vector3(40f, 0f, 0f), "islocal", true, "easetype", iTween.EaseType.easeOutCirc));
		
		yield break;
	}

	private void Update() {
		// Walks backward so that removing an expired item does not skip the next one.
		for (int i = items.Count - 1; i >= 0; i--) {
			GameNotificationUIItem item = items[i];
			if (Time.time - item.startTime > ITEM_DURATION) {
				items.Remove(item);
				Destroy(item.gameObject);
			}
		}
	}
}
