/*
 * Lists collected items as stacked notification rows and shows a time-up banner. Each collection
 * message either adds to the row already showing that item id or spawns a new row below the
 * others. A row expires two seconds after its last change and fades out, and the remaining rows
 * slide into place by index.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameplayItemNotificationUI : MonoBehaviour {

	public GameObject itemPrefab;

	public GameObject timeUpItem;

	List<GameplayItemNotificationUIItem> dispList = new List<GameplayItemNotificationUIItem>();

	void Awake()
	{
		timeUpItem.SetActive(false);
	}

	void OnEnable()
	{
		Messenger<ItemCollectedInfo>.addListener(GameMessageType.OnItemCollected, OnItemCollected);
		Messenger.addListener(GameMessageType.OnGameTimeUp, OnGameTimeUp);
	}
	
	void OnDisable()
	{
		Messenger<ItemCollectedInfo>.removeListener(GameMessageType.OnItemCollected, OnItemCollected);
		Messenger.removeListener(GameMessageType.OnGameTimeUp, OnGameTimeUp);
	}
	
	void OnItemCollected(ItemCollectedInfo info)
	{
		bool isNew = false;

		// Look for an existing entry for this item.
		for (int i=dispList.Count-1; i>=0; i--)
		{
			GameplayItemNotificationUIItem item = dispList[i];

			if (item.itemCollectedInfo.dropItem.itemId == info.dropItem.itemId)
			{
				item.Increment(info.amount);

				// A match resets that row's expiry; the flag set here means no new row is created
				// below.
				isNew = true;
				break;
			}
		}

		if (!isNew)
		{
			GameObject go = GameObject.Instantiate(itemPrefab) as GameObject;

			// Parent it.
			go.transform.parent = transform;
			
			// Set its transform to 0 whilst setting the correct layer of all children.
			go.transform.localPosition = new Vector3(0f, 8f, 0f);
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;

			// Every child, inactive ones included, takes this object's layer.
			foreach (Transform q in go.gameObject.GetComponentsInChildren<Transform>(true))
			{
				q.gameObject.layer = gameObject.layer;
			}

			GameplayItemNotificationUIItem item = go.GetComponent<GameplayItemNotificationUIItem>();
			// Each new row targets 6 units below the previous one: the third row targets y -12.
			item.Init(info, new Vector3(0f, -(dispList.Count * 6f), 0f));

			dispList.Add(item);
		}
	}

	void OnGameTimeUp()
	{
		timeUpItem.SetActive(true);

		iTween.ScaleTo(timeUpItem, iTween.Hash("time", 3f, "scale", Vector3.one * 1.6f));
	}

	void Update()
	{
		int dispNum = dispList.Count - 1;

		bool isChange = false;

		// Walking in reverse lets RemoveAt drop entries without skipping the next one.
		for (int i=dispNum; i>=0; i--)
		{
			GameplayItemNotificationUIItem item = dispList[i];
			item.CustomUpdate();

			if (item.expiryTime < Time.time)
			{
				// The fade coroutine runs on this component, and the row destroys itself when the
				// fade ends.
				StartCoroutine(item.FadeOut());

				dispList.RemoveAt(i);

				isChange = true;
			}
		}

		if (isChange)
		{
			RefreshTargetPositions();
		}
	}

	void RefreshTargetPositions()
	{
		for (int i=dispList.Count-1; i>=0; i--)
		{
			GameplayItemNotificationUIItem item = dispList[i];

			// Targets follow list index, so after a removal each later row moves up 6 units for
			// every removed row above it.
			item.SetTargetPosition(new Vector3(0f, -i * 6f, 0f));
		}
	}
}
