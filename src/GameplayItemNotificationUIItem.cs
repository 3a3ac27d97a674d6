/*
 * Shows one collected-item notification: Refresh builds the coloured, upper-case text and sets its
 * expiry two seconds from now, CustomUpdate eases it towards a target position, and FadeOut fades
 * it and then destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Client.Data.Codex;

public class GameplayItemNotificationUIItem : MonoBehaviour
{
	const float LENGTH = 2f;

	public ItemCollectedInfo itemCollectedInfo;

	public tk2dTextMesh bodyLabel;

	public float expiryTime;

	Vector3 targetPos = Vector3.zero;

	public void Init(ItemCollectedInfo itemCollectedInfo, Vector3 targetPos)
	{
		this.itemCollectedInfo = itemCollectedInfo;
		
		this.targetPos = targetPos;

		Refresh();
	}

	public void SetTargetPosition(Vector3 targetPos)
	{
		this.targetPos = targetPos;
	}

	public void Increment(int extraAmount)
	{
		itemCollectedInfo.amount += extraAmount;

		Refresh();
	}

	void Refresh()
	{
		expiryTime = Time.time + LENGTH;

		string mes = string.Empty;

		Color col = Color.white;

		switch (itemCollectedInfo.dropItem.itemId)
		{
			// Ids 100 and 101 use fixed colours and labels; every other id looks up the item's
			// name.
			case 100:
				col = GameColours.GOLD;
				mes += itemCollectedInfo.amount +  " GOLD";
				break;
				
			case 101:
				col = GameColours.CRYSTAL;
				mes += itemCollectedInfo.amount +  " SKYLITHIUM CRYSTAL";
				break;
				
			default:
				// The amount and a trailing S appear only above 1: 3 of item X reads "3 XS", and 1
				// reads "X".
				mes += (itemCollectedInfo.amount > 1 ? itemCollectedInfo.amount + " " : string.Empty) + 
					CodexItems.instance.GetItem(itemCollectedInfo.dropItem.itemId).name + (itemCollectedInfo.amount > 1 ? "S" : string.Empty);

				break;
		}
		
		bodyLabel.color = col;
		bodyLabel.text = mes.ToUpper();
		bodyLabel.Commit();
	}

	public void CustomUpdate()
	{
		// Each call closes a tenth of the remaining gap: from 6 units away it moves 0.6.
		transform.localPosition += (targetPos - transform.localPosition) / 10f;
	}

	public IEnumerator FadeOut()
	{
		float alpha = 1;
		
		// Alpha drops by 3 times the frame time on each frame, taking about a third of a second,
		// and the object is destroyed once alpha is below zero.
		while (alpha >= 0)
		{
			alpha -= 0.1f * (Time.deltaTime * 30f);

			Color col = bodyLabel.color;
			col.a = alpha;

			bodyLabel.color = col;
			bodyLabel.Commit();
			
			yield return null;
		}
		
		Destroy(gameObject);
	}
}
