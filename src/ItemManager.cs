/*
 * Collectable drops that pop out when enabled and then fly to the hero. OnEnable restores the
 * start scale and applies a random upward force. After 0.3 seconds, Collect posts OnItemCollected
 * and CollectCo makes the body kinematic. Update then shrinks, spins and moves the object toward
 * the target, and CollectCo hands it to Spawner2.Destroy2 once collectionLength has passed. Coin
 * adds nothing to the base.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client;

public class Coin : Collectable
{


}
public class Collectable : MonoBehaviour
{
	protected bool isCollecting;
	protected float collectionStartTime;
	protected float initCollectionLength = 0.8f;
	/// <summary>
	/// Only a starting value: CollectCo recomputes it before Update first reads it while
	/// collecting.
	/// </summary>
	protected float collectionLength = 0.7f;
	protected Transform collectionTargetTransform;

	protected Vector3 collectionRot;
	protected Vector3 prevPosition;
	protected Vector3 startScale;

	protected DropItem dropItem;


	void Awake ()
	{
		// The scale is captured once in Awake so each re-enable restores it after the collection
		// shrink.
		startScale = transform.localScale;
	}

	public virtual void Init(DropItem dropItem)
	{
		this.dropItem = dropItem;
	}

	void OnEnable()
	{
		transform.localScale = startScale;		
		StartCoroutine(OnEnableCo());
	}

	IEnumerator OnEnableCo()
	{
		transform.RotateAroundLocal(Vector3.up, Random.Range(0,360));
		Vector3 to = transform.localPosition;
		to.z += 0.3f;
		iTween.ScaleFrom(gameObject, iTween.Hash("time", 0.7f, "scale", 0f, "easetype", iTween.EaseType.easeInOutSine));
		to.z -= Random.Range(0, 0.3f);
		transform.localPosition = to;
		isCollecting = false;
		rigidbody.isKinematic = false;
		rigidbody.angularVelocity = Vector3.zero;
		rigidbody.velocity = Vector3.zero;

		rigidbody.AddForce(new Vector3(Random.Range(-100f, 100f), Random.Range(550f, 650f), Random.Range(-100f, 100f)));
		yield return new WaitForSeconds(0.3f);
		Collect(GameSceneManager.instance.hero.targetPosition);
	}
	
	void Update()
	{
		if (isCollecting) 
		{
			// The ratio runs from 0 to 1 over collectionLength. Example: at ratio 0.4 the scale is
			// 0.8 times the start, and the move point is 3 units above the target with a tween
			// time of 1.2.
			float collectionRatio = ((Time.time - collectionStartTime) / collectionLength);
			float collectionRatio2 = 1 - collectionRatio;
			transform.localScale = startScale * (1-(collectionRatio*0.5f));
			transform.Rotate(Vector3.right, 700 * Time.deltaTime, Space.World);
			iTween.MoveUpdate(gameObject, collectionTargetTransform.position + Vector3.up * 5 * collectionRatio2, 2 * collectionRatio2);
			prevPosition = transform.position;
		}
		else 
		{
			transform.Rotate(Vector3.right, 700 * Time.deltaTime, Space.World);
		}
	}
	
	public virtual void Collect(Transform targetTransform)
	{
		// The collected message is posted with amount 1 when the flight starts, before the object
		// reaches the target.
		Messenger<ItemCollectedInfo>.postMessage(GameMessageType.OnItemCollected, new ItemCollectedInfo{dropItem=dropItem,amount=1});
		collectionTargetTransform = targetTransform;
		StartCoroutine(CollectCo());
	}
	
	IEnumerator CollectCo()
	{
		isCollecting = true;
		collectionStartTime = Time.time;
		collectionRot = new Vector3(10, 0,0);
		rigidbody.isKinematic = true;

		float dist = Vector3.Distance(transform.position, collectionTargetTransform.position);
		// Example: a target 20 units away gives 0.8 + 2.0 = 2.8 seconds of flight.
		collectionLength = initCollectionLength + (dist/10.0f);
		yield return new WaitForSeconds(collectionLength);
		iTween.Stop(gameObject);
		Spawner2.Destroy2(gameObject);
	}

}
