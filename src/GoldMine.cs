/*
 * Gold mine whose state, health and looks come from a defence record passed to Init rather than
 * from the level system. A destroyed mine starts corrupted and plays its explosion after a delay.
 * An active mine can be hit, shakes on each health change, and on death explodes, stops the cart
 * and releases its loot coins to physics. Region "b" uses the mirrored animation variants
 * throughout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client.Data.Codex;

public class GoldMine : Attackable {
	public enum State {
		ACTIVE,
		DESTROYED,
		/// <summary>
		/// NORMAL equals ACTIVE and CORRUPTED equals DESTROYED, so either name of a pair compares
		/// equal.
		/// </summary>
		NORMAL = ACTIVE,
		CORRUPTED = DESTROYED
	}

	public Transform goldPile;
	public Transform goldNuggets;

	public Animation cartAnimation;

	public Animator anim;

	public Transform lootCoinsLocation;
	public GameObject lootCoinsPrefab;
	List<GameObject> lootCoins = new List<GameObject> ();
	
	/// <summary>
	/// Set in Init and read by ApplyLevel and by the animation choices, so those need Init to have
	/// run first.
	/// </summary>
	Client.Data.DefenceDef defence;
	State state;

	//For WarningIntro purposes
	[HideInInspector] public bool isIntroMine = false;

	public Material mainMaterial;

	public Transform guardLocation;
	public Transform camHolder;
	
	public void Init (Client.Data.DefenceDef defence, State state)
	{
		this.defence = defence;
		this.state = state;
		
		if (state == State.DESTROYED) {
			// The explosion waits 5 seconds, while the cart stops and the mine drops to the
			// Default layer at once.
			StartCoroutine (SetInitAnim ());
			
			cartAnimation.Stop ();
			cartAnimation.audio.Stop ();
			gameObject.layer = LayerMask.NameToLayer ("Default");

			SetToCorrupted();
		} else {
			SetToNormal();
		}
	}
	
	IEnumerator SetInitAnim ()
	{
		yield return new WaitForSeconds (5f);
		if (defence.regionId == "b")
		{
			// AlwaysAnimate keeps the explosion playing even when the mine is off screen.
			anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			anim.SetBool ("isExplodeMirror", true);
		}
		else
		{
			anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			anim.SetBool ("isExplode", true);
		}
	}
	
	public void SetToCorrupted()
	{
		mainMaterial.SetTexture("_MainTex", Resources.Load("GoldMine_Corrupted") as Texture2D);
	}
	
	public void SetToNormal()
	{
		mainMaterial.SetTexture("_MainTex", Resources.Load("GoldMine") as Texture2D);
	}

	public void Repair ()
	{
		cartAnimation.Play ();
		cartAnimation.audio.Play ();
		
		if (defence.regionId == "b") {
			anim.SetBool ("isRepairMirror", true);
		} else {
			anim.SetBool ("isRepair", true);
		}
	}

	public override void ActivateForGame ()
	{
		base.ActivateForGame ();
		
		// Intro mines keep their layer and are not moved to the Attackable layer.
		if (!isIntroMine) {
			gameObject.layer = LayerMask.NameToLayer ("Attackable");
		}
	}
	
	protected override void ApplyLevel ()
	{
		//Do not use the propery level but the def in mine
		startHealth = defence.GetLevelInfo ().mineHealth;
	}
	
	void CreateLootCoins ()
	{
		// Twenty kinematic coins are scattered within ±2 units on each axis of lootCoinsLocation,
		// each with a random rotation, until RollOutLootCoins releases them.
		for (var i = 0; i < 20; i++) {
			var coin = Instantiate (lootCoinsPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			var loc = lootCoinsLocation.position;
			loc.x += Random.Range (-2f, 2f);
			loc.y += Random.Range (-2f, 2f);
			loc.z += Random.Range (-2f, 2f);
			coin.transform.position = loc;
			coin.transform.rotation = Quaternion.Euler (new Vector3 (Random.Range (0f, 360f), Random.Range (0f, 360f), Random.Range (0f, 360f)));
			coin.rigidbody.isKinematic = true;
			lootCoins.Add (coin);
		}
	}

	protected override void HandleOnHealthUpdated (int health, float percent, HealthUpdateInfo info)
	{
		base.HandleOnHealthUpdated (health, percent, info);
		
		//Cause a shake
		StartCoroutine (Shake ());
	}
	
	IEnumerator Shake ()
	{
		anim.SetBool ("isShake", true);
		yield return new WaitForSeconds (0.1f);
		anim.SetBool ("isShake", false);
		
		yield break;
	}
	
	protected override void Die (HealthUpdateInfo info)
	{
		base.Die (info);

		if (defence.regionId == "b") {
			anim.SetBool ("isExplodeMirror", true);
		} else {
			anim.SetBool ("isExplode", true);
		}
		audio.Play ();
		cartAnimation.audio.Stop ();
		StartCoroutine (RollOutLootCoins ());
	}
	
	IEnumerator RollOutLootCoins ()
	{
		// After 1.3 seconds the coins turn non-kinematic and fall under physics.
		yield return new WaitForSeconds (1.3f);
		foreach (var coin in lootCoins) {
			coin.rigidbody.isKinematic = false;
		}
	}
}
