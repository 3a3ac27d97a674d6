/*
 * Moves a unit over the hex terrain on top of Attacker: it chases and attacks targets, and plays
 * stun, potion, death and victory through an Animator. UpdatePathfinding either heads straight for
 * a goal or loads a waypoint list from Pathfinder, and Update then takes that list one hex at a
 * time through CheckCloseDestination. Update branches every frame on the shared CharacterState,
 * which stunning, drinking and dying switch along with animator bools. A rolling sum of recent
 * movement detects a stalled unit and also mutes footsteps. Static helpers create and release unit
 * objects by type, and GenerateOutfit builds the team-tinted body texture.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Client.Data;
using Client.Data.Codex;

public class Character : Attacker {
	
	public UnitInfo.Type type;
	public PlaceableInfo.Type placeableType;
	public Transform rightHand;
	public Transform leftHand;
	
	/// <summary>
	/// Interpolation rate for LookAtDestination's Slerp, scaled by Time.deltaTime; at 30 fps each
	/// frame closes about 8/30, roughly a quarter, of the remaining angle.
	/// </summary>
	protected float lookDamp = 8f;
	
	/// <summary>
	/// Current speed sent to the animator's "Speed" float. Update raises it by acceleration once
	/// per frame while walking, and SlowDownAtTarget lowers it.
	/// </summary>
	protected float walkSpeed = 0f;
	protected float maxSpeed = 1f;
	
	/// <summary>
	/// Multiplier set by run-speed effects and reset to 1 by ResetRunSpeed. It only scales the
	/// animator speed value.
	/// </summary>
	protected float walkSpeedFactor = 1f;
	
	public float animSpeed = 1f;
	/// <summary>
	/// Added per frame, not per second. Going from 0 to the cap of maxSpeed 1 takes 13 frames (13 ×
	/// 0.08 = 1.04, then clamped).
	/// </summary>
	protected float acceleration = 0.08f;
	protected Vector3 curRotation;
	protected CharacterState state;
	protected bool isCheckDeathAnim = false;
	protected bool isCheckVictoryAnim = false;
	protected string animDyingFlag = "MainMaleDie";
	protected string animDyingFlagShort = "MainMaleDieShort";
	protected string deathAnimName = string.Empty;
	protected string deathAnimId = "DieV3";
	/// <summary>
	/// Target being walked toward without attacking. Update recalculates its path every 0.75 s, and
	/// StartAttack clears it once the attack on that same target begins.
	/// </summary>
	protected Attackable chaseTarget;
	
	protected string selectedMeleeAttack = string.Empty;
	
	protected CharacterMobility mobility;
	protected float aggressiveness = 0;
	/// <summary>
	/// Final goal of the current walk. currentDestination is the point actually steered to, which
	/// is either this goal or the next pathfinding waypoint.
	/// </summary>
	protected Vector3 ultimateDestination = Vector3.zero;
	protected Vector3 currentDestination = Vector3.zero;
	protected float distanceToDestination;
	protected float distanceToTarget;
	protected float heightDiff;
	protected Transform defaultLocation;
	/// <summary>
	/// Vector3.zero means no home is set; StopAttack only walks home when this is non-zero.
	/// </summary>
	protected Vector3 homePosition;
	
	protected float corruptedDamageFactor = 0.75f;
	
	public AttackTrigger attackTrigger;
	
	public Texture2D baseTexture;
	public Texture2D overlayTexture1;
	public Texture2D overlayTexture2;
	
	public Material attackerMaterial;
	public Material defenderMaterial;
	
	public Material attackerHairMaterial;
	public Material defenderHairMaterial;
	protected Material mainBodyMaterial;
	protected Material hairMaterial;
	
	protected Texture2D mainTexture;
	
	public GameObject mainBody;
	public GameObject hair;
	
	protected bool isPathfindingEnabled = false;
	/// <summary>
	/// Remaining waypoints. The head entry is taken and removed each time the unit gets within 0.8
	/// units of currentDestination.
	/// </summary>
	protected List<HexVector> pathfindingHexVectors = new List<HexVector>();
	
	protected Animator anim;
	
	/// <summary>
	/// Layer of colliders treated as environment in OnCollisionEnter/Exit.
	/// </summary>
	private int environmentCollisionLayer;
	protected GameObject parentBuilding;
	
	private int collisionCount = 0;
	
	protected Attackable overrideTarget;
	
	/// <summary>
	/// Sliding window of per-frame movement distances. It fills during the warm-up period set by
	/// UpdatePathfinding, then keeps a fixed length because each frame adds one entry and removes
	/// one.
	/// </summary>
	protected Queue<float> avgDistMoves = new Queue<float>();
	/// <summary>
	/// Written in LateUpdate, so the next Update measures how far the unit moved since the previous
	/// frame.
	/// </summary>
	private Vector3 lastPos = Vector3.zero;
	protected float avgMarkTime = 0;
	protected bool isAvgCountActive = false;
	private float lastChaseSearchMark = 0;
	private Queue<ItemDef> useItemQueue = new Queue<ItemDef>();
	
	public int raidCampTroopId;
	public int raidCampSlotId;
	
	private float stunBeginMark;
	private float stunEndMark;
	private GameObject stunnedIndicator;
	private Bonus currentPotionBonus;
	
	/// <summary>
	/// Environment-layer colliders currently touching; vertical position stays frozen while this
	/// list is non-empty.
	/// </summary>
	private List<Collider> nonFloorCollisions = new List<Collider>();
	
	
	
	
	protected override void Awake(){
		base.Awake ();
		InternalAwake();
	}
	
	
	
	protected void InternalAwake(){
		// The Animator is looked up on children, so it must exist before Start or any method that
		// sets animator values.
		anim = GetComponentInChildren<Animator>();
		anim.SetFloat("Aggression",0.25f);
		
		environmentCollisionLayer = LayerMask.NameToLayer("Ignore Raycast");
		
		// The attack trigger starts off and is only switched on by ActivateForGame.
		DisableAttack();
	}
	
	
	
	protected override void Start() {
		anim.SetLayerWeight(1,1);
		anim.speed = animSpeed;
		
		// Nested units keep no physics body and no Placeable, so after this they cannot collide or
		// be placed.
		if (mobility == CharacterMobility.NESTED){
			Destroy(collider);
			Destroy(rigidbody);
			Destroy(GetComponent<Placeable>());
		}
	}
	
	
	
	/// <summary>
	/// Animator full-path hashes of the three right-hand melee states, usable for comparison with
	/// AnimatorStateInfo.
	/// </summary>
	protected static int meleeState1 = Animator.StringToHash("Attacks R Hand.R hand attack v1");
	protected static int meleeState2 = Animator.StringToHash("Attacks R Hand.R Hand Attack v2");
	protected static int meleeState3 = Animator.StringToHash("Attacks R Hand.R Hand Attack v3");
	
	
	
	protected void ResetAnimSpeed() {
		anim.speed = animSpeed;
	}
	
	
	
	public override void RefreshModel(){
		base.RefreshModel ();
		
		GenerateOutfit();
	}
	
	
	
	protected override void ApplyLevel(){
		// Attacking units, and every unit in camp-raid mode, take health and armour from the unit
		// codex row for their type at def.level; the others use the inherited levels.
		if (team.type == TeamType.ATTACK || (GameSceneManager.instance != null && GameSceneManager.instance.mode == GameMode.CAMP_RAID)){
			level = CodexUnits.instance.Get(type).levels[def.level];
			
			startHealth = level.health;
			armour = level.armour;
		}
		else{
			base.ApplyLevel();
		}
	}
	
	
	
	public override void ActivateForGame(){
		// Both destinations are pinned to the current spot so the unit does not walk off on
		// activation.
		currentDestination = ultimateDestination = transform.position;
		
		EnableAttack();
		
		state = CharacterState.ACTIVE;
		
		base.ActivateForGame();
	}
	
	
	
	/// <summary>
	/// Stops fighting, forgets all targets and pins both destinations to the current spot; the
	/// animator speed is zeroed so no run cycle remains.
	/// </summary>
	public override void DeactivateForGame () {
		base.DeactivateForGame ();
		
		DisableAttack();
		
		ResetAllTargets();
		
		currentDestination = ultimateDestination = transform.position;
		
		anim.SetFloat("Speed", 0);
	}
	
	
	
	public override void ActivateForEditor(){
		base.ActivateForEditor();
		
		currentDestination = ultimateDestination = transform.position;
		
		Destroy(rigidbody);
	}
	
	
	
	public override void ResetAllTargets(){
		base.ResetAllTargets();
		overrideTarget = null;
	}
	
	
	
	/// <summary>
	/// Touching an environment-layer collider freezes Y position as well as rotation so the unit
	/// cannot be pushed up or down. Any other contact just raises collisionCount.
	/// </summary>
	void OnCollisionEnter(Collision info){
		if (info.collider.gameObject.layer == environmentCollisionLayer){
			rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
			nonFloorCollisions.Add(info.collider);
		}
		else{
			collisionCount++;
		}
	}
	
	
	
	/// <summary>
	/// Rotation-only freezing returns only once the last environment collider has left. A collider
	/// not in the list lowers collisionCount.
	/// </summary>
	void OnCollisionExit(Collision info){
		if (nonFloorCollisions.Contains(info.collider)){
			nonFloorCollisions.Remove(info.collider);
			
			if (nonFloorCollisions.Count == 0){
				rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
			}
		}
		else{
			collisionCount--;
		}
	}
	
	
	
	public void SetDefaultLocation(Transform location){
		defaultLocation = location;
	}
	
	
	
	/// <summary>
	/// Only MOBILE units can be targeted. The attack trigger stays off until activation.
	/// </summary>
	public void Init(CharacterMobility mobility){
		this.mobility = mobility;
		
		isTargetable = this.mobility == CharacterMobility.MOBILE;
		
		DisableAttack();
	}
	
	
	
	public void InitForSingleInstance(){
		// Strips physics and removes the health bar's parent object, leaving the model for
		// display.
		Destroy(collider);
		Destroy(rigidbody);
		
		Destroy(bar.transform.parent.gameObject);
	}
	
	
	
	protected virtual void TriggerDealAttackAnim(){
		
	}
	
	
	
	/// <summary>
	/// When the attack animation finishes and no attack is in progress, the next action is chosen
	/// from the current target or the stored destination.
	/// </summary>
	protected virtual void TriggerFinishAttackAnim(){
		if (!isAttacking){
			CheckNextAction();
		}
	}
	
	
	
	protected virtual void TriggerEndAttackAnim(){
		
	}
	
	
	
	public override void SetHexEntity(HexEntity hexEntity){
		base.SetHexEntity(hexEntity);
		
		// A hex with walkable equal to 1 makes the unit MOBILE; any other value leaves it
		// IMMOBILE, so UpdatePathfinding will ignore move requests.
		mobility = hexEntity.hexPosition.walkable == 1 ? CharacterMobility.MOBILE : CharacterMobility.IMMOBILE;
	}
	
	
	
	protected virtual float GetDamageFactor(){
		// Corrupted units use the multiplier from the defence codex; all others deal unscaled
		// damage.
		return team.faction == FactionType.CORRUPTED ? CodexDefences.instance.GetCorruptedDamageMultiplier () : 1;
	}
	
	
	
	
	
	public virtual void EnableAttack(){
		attackTrigger.collider.enabled = true;
		
		if (collider.enabled){
			// Keeps the unit's own attack trigger from colliding with its body; skipped while the
			// body collider is disabled.
			Physics.IgnoreCollision(attackTrigger.collider, collider);
		}
	}
	
	
	
	public virtual void DisableAttack(){
		if (attackTrigger.collider != null){
			attackTrigger.collider.enabled = false;
		}
	}
	
	
	
	protected override bool StartAttack(Attackable target){
		bool isStarted = base.StartAttack(target);
		
		if (isStarted){
			// The chase ends once the attack on that same target has started, so Update stops
			// recalculating a path to it.
			if (chaseTarget == target){
				chaseTarget = null;
			}
			
			attackTrigger.ScaleUp ();
		}
		
		return isStarted;
	}
	
	
	
	protected override void StopAttack(){
		base.StopAttack();

		if (attackTrigger != null){
			attackTrigger.ResetScale ();
		}
		
		// A unit with a home position walks back to it whenever an attack stops.
		if (homePosition != Vector3.zero){
			ReturnToHomeLocation ();
		}
	}
	
	
	
	public Vector3 GetUltimateDestination(){
		return ultimateDestination;
	}
	
	
	
	
	
	protected override void ChaseTarget(Attackable target){
		chaseTarget = target;
		
		CalculateChaseTarget();
	}
	
	
	
	/// <summary>
	/// Requires a non-null chaseTarget. Records the time so Update waits 0.75 s before searching
	/// again.
	/// </summary>
	protected void CalculateChaseTarget(){
		UpdatePathfinding(chaseTarget.targetPosition.position);
		lastChaseSearchMark = Time.time;
	}
	
	
	
	public void ForceCalculatePath(){
		UpdatePathfinding(this.ultimateDestination);
	}
	
	
	
	protected virtual void UpdatePathfinding(Vector3 goalPosition){
		// Requests from non-mobile units are dropped, leaving destinations unchanged.
		if (mobility != CharacterMobility.MOBILE){
			return;
		}
		
		// Every new path restarts the stall detector: the window empties and stays unread for 0.4
		// s while it refills.
		avgDistMoves.Clear();
		avgMarkTime = Time.time + 0.4f;
		isAvgCountActive = false;
		
		Vector3 startPosition = transform.position;
		
		this.ultimateDestination = goalPosition;
		
		HexVector startVector = HexGrid.GetHexVectorAtLocation(startPosition, Space.World);
		HexVector goalVector = HexGrid.GetHexVectorAtLocation(goalPosition, Space.World);
		
		Hex goalHex = GameSceneManager.instance.terrain.hexGrid.GetHexAtHexVector(goalVector);
		
		// A goal off the grid is moved to the nearest existing hex; failing that the goal hex
		// becomes the start hex, which sends the unit straight at goalPosition.
		if (goalHex == null){
			Hex closestHex = GameSceneManager.instance.terrain.hexGrid.FindNearestHex(goalVector);
			
			if (closestHex != null){
				goalVector = closestHex.pos;
			}
			else{
				goalVector = startVector;
			}
		}
		
		// Straight-line test: for a hex distance of 4 it samples points 1/4, 2/4 and 3/4 of the
		// way along the segment. A missing or inaccessible hex at any sample forces pathfinding.
		// Distances of 0 or 1 skip the loop and always go straight.
		int hexDistance = HexVector.Distance(startVector, goalVector);
		bool isPossibleToStraight = true;

		for (int i = 0; i < (hexDistance - 1); i++) {
			Vector3 tempGlobalPos = startPosition + ((goalPosition - startPosition) * ((float)(i+1) / hexDistance));
			HexVector tempHexVector = HexGrid.GetHexVectorAtLocation(tempGlobalPos, Space.World);
			Hex tempHex = GameSceneManager.instance.terrain.hexGrid.GetHexAtHexVector(tempHexVector);
			
			if (tempHex == null || tempHex.accessible == 0) {
				isPossibleToStraight = false;
				break;
			}
		}
		
		if (isPossibleToStraight) {
			currentDestination = goalPosition;
			pathfindingHexVectors.Clear();
		} else {
			// The first entry of the found path is dropped, then ApplyPathfindingLocation takes
			// the next one as the current destination. A one-entry path therefore leaves
			// currentDestination as it was.
			pathfindingHexVectors = Pathfinder.FindPath(startVector, goalVector);
			
			if (pathfindingHexVectors.Count > 0){
				pathfindingHexVectors.RemoveAt(0);
				ApplyPathfindingLocation();
			}
			else{
				
				// When no path exists, a chasing unit keeps its previous destination instead of
				// walking at an unreachable target. Other moves head straight for the goal.
				if (chaseTarget != null){
					return;
				}
				
				currentDestination = goalPosition;
			}
		}
	}
	
	
	
	protected virtual void ApplyPathfindingLocation () {
		if (pathfindingHexVectors.Count > 0) {
			// The waypoint hex is assumed to exist on the grid; a missing hex here would throw.
			currentDestination = GameSceneManager.instance.terrain.hexGrid.GetHexAtHexVector(pathfindingHexVectors[0]).globalLoc;
			pathfindingHexVectors.RemoveAt(0);
		}
	}
	
	
	
	/// <summary>
	/// Returns false when the waypoints are used up, which CheckCloseDestination takes as arrival
	/// at the final goal.
	/// </summary>
	protected virtual bool MoveNextPathfinding () {
		if (pathfindingHexVectors.Count > 0) {
			ApplyPathfindingLocation();
			return true;
		}
		return false;
	}
	
	
	
	public void SetTargetLocation(Vector3 targetLocation){
		currentDestination = ultimateDestination = targetLocation;
	}
	
	
	
	protected override void ResetTarget(){
		base.ResetTarget();
		chaseTarget = null;
	}
	
	
	
	public override void EndGame(bool isWin){
		base.EndGame(isWin);
		
		currentDestination = transform.position;
	}
	
	
	
	protected override void CheckNextAction(){
		if (currentTarget != null){
			UpdatePathfinding(currentTarget.targetPosition.position);
		}
		else{
			UpdatePathfinding(ultimateDestination);
		}
	}
	
	
	
	public void FollowPositionIfNotAttacking(Vector3 predictedPosition){
		if (currentTarget != null){
			return;
		}
		
		StopAttack();
		ResetTarget();
		
		// Subtracts the default location's local offset from the predicted point. An owned or
		// missing hex is swapped for the nearest unowned hex; if the nearest one is owned, the
		// unit is not moved.
		Vector3 newLocation = predictedPosition - defaultLocation.localPosition;
		Hex hex = GameSceneManager.instance.terrain.hexGrid.GetHexAtHexVector(HexGrid.GetHexVectorAtLocation(newLocation, Space.World));
		
		if (hex == null || hex.ownership > 0){
			Hex nearestHex = GameSceneManager.instance.terrain.hexGrid.FindNearestHex(HexGrid.GetHexVectorAtLocation(newLocation, Space.World), new List<HexVector>());
			
			if (nearestHex != null && nearestHex.ownership == 0){
				UpdatePathfinding(nearestHex.globalLoc);
			}
		}
		else{
			UpdatePathfinding(newLocation);
		}
	}
	
	
	
	public void SetHomePosition (Vector3 homePosition) {
		this.homePosition = homePosition;
	}
	
	
	
	public void ReturnToHomeLocation () {
		isIgnoringTargets = false;
		
		UpdatePathfinding(homePosition);
		
		// UpdatePathfinding has just set the stall window to start 0.4 s from now; this extends it
		// to 1.0 s for the walk home.
		avgMarkTime += 0.6f;
	}
	
	
	
	public void ReturnToDefaultLocation (bool isCheckEngaged = false) {
		if (isCheckEngaged && currentTarget != null){
			return;
		}
		
		// Targets stay ignored during the walk back. CheckCloseDestination clears this and looks
		// for targets again on arrival at the final point.
		isIgnoringTargets = true;
		
		StopAttack();
		ResetTarget();
		RemoveAllTargets();
		
		UpdatePathfinding(defaultLocation.position);
	}
	
	
	
	public void Dismiss(){
		GameSceneManager.instance.RemoveAttacker(this);
	}
	
	
	
	protected virtual void AimAtTarget(){
		Vector3 targetPosition = currentTarget.targetPosition.position;
		targetPosition.y = transform.position.y;
		
		// Turns toward the target on the horizontal plane at up to 700 degrees per second.
		transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(targetPosition - transform.position), 700 * Time.deltaTime);
	}
	
	
	
	protected virtual void LookAtDestination(){
		Vector3 targetPosition = currentDestination;
		targetPosition.y = transform.position.y;
		
		Vector3 diff =  targetPosition - transform.position;
		
		// A zero difference is skipped because LookRotation cannot build a rotation from a zero
		// vector.
		if (diff != Vector3.zero){
		    Quaternion rotation = Quaternion.LookRotation(diff);
		    transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * lookDamp);
		}
	}
	
	
	
	public virtual void SetParentBuilding(GameObject parentBuilding){
		this.parentBuilding = parentBuilding;
	}
	
	
	
	
	[ContextMenu("TestStun")]
	public virtual void TestStun(){
		BeStunned(5);
	}
	
	
	
	public virtual void BeStunned(float length){
		// Only an ACTIVE unit can be stunned; Update wakes it once Time.time passes stunEndMark.
		if (state == CharacterState.ACTIVE) {
			StopAttack();
			
			ResetTarget();
			
			anim.SetBool("isStunned", true);
			state = CharacterState.STUNNED;
			stunBeginMark = Time.time;
			stunEndMark = stunBeginMark + length;
			
			// The indicator is parented to the unit, set to point up, raised 3 units, and added to
			// indicators.
			stunnedIndicator = Spawner2.SpawnByName("StunnedIndicator", health.transform.localPosition - Vector3.one * 0.5f, Quaternion.identity);
			stunnedIndicator.transform.parent = transform;
			stunnedIndicator.transform.forward = Vector3.up;
			stunnedIndicator.transform.localPosition = Vector3.up * 3;
			stunnedIndicator.transform.localScale = Vector3.one * 1.6f;
			indicators.Add(stunnedIndicator);
		}
	}
	
	
	
	public virtual void WakeFromStun(){
		// Also called from Die for units that were never stunned, so every step has to be harmless
		// in that case.
		if (stunnedIndicator != null) {
			Spawner2.Destroy2(stunnedIndicator);
		}
		stunnedIndicator = null;
		anim.SetBool("isStunned", false);
		state = CharacterState.ACTIVE;
		CheckTargets();
	}
	
	
	
	
	
	public void QueueUseItem(ItemDef itemDef){
		Debug.Log("QueueUseItem");
		useItemQueue.Enqueue(itemDef);
	}
	
	
	
	
	
	/// <summary>
	/// Tries the oldest queued item. A result of at least -1.5 from UseLoadoutItem counts as used
	/// and removes it; otherwise it stays at the head for the next try.
	/// </summary>
	public bool CheckQueuedUseItem(){
		Debug.Log("CheckQueuesUseItem - useItemQueue.Count:" + useItemQueue.Count);
		if (useItemQueue.Count > 0){
			ItemDef itemDef = useItemQueue.Peek();
			if (GameSceneManager.instance.UseLoadoutItem(itemDef, true) >= -1.5f){
				useItemQueue.Dequeue();
				return true;
			}
		}
		
		return false;
	}
	
	
	
	public virtual bool DrinkPotion(Bonus bonus){
		Debug.Log("DrinkPotion - state:" + state);
		// Drinking is refused unless ACTIVE. The bonus is kept and applied later by
		// TriggerDrinkAction.
		if (state == CharacterState.ACTIVE){
			StopAttack();
			ResetTarget();
			
			currentPotionBonus = bonus;
			
			anim.SetBool("isDrinking", true);
			state = CharacterState.DRINKING;
			
			return true;
		}
		
		return false;
	}
	
	
	
	
	private void TriggerDrinkAction(){
		Debug.Log("TriggerDrinkAction - state:" + state);
		
		// Acts only while DRINKING, so a unit stunned or killed mid-drink gets no effect. Bonus
		// types not listed here do nothing.
		if (state == CharacterState.DRINKING){
			
			switch (currentPotionBonus.type){
			
			case Bonus.Type.HealthFixed:
				GameObject healthReplenish = Spawner2.SpawnByName(HealthReplenish.GetEffectName(), Vector3.zero, Quaternion.identity);
				healthReplenish.transform.parent = transform;
				healthReplenish.transform.localRotation = Quaternion.identity;
				healthReplenish.transform.localPosition = Vector3.up * 2;
				healthReplenish.GetComponent<HealthReplenish>().Init(currentPotionBonus.amount);
				
				health.Replenish(currentPotionBonus.amount);
				GameSceneManager.instance.ShowLowerMessage("RESTORED " + currentPotionBonus.amount + " HEALTH!", 2, Color.white);
				break;
			
			case Bonus.Type.Cleanse:
				GameObject cleanseEffect = Spawner2.SpawnByName(CleanseEffect.GetEffectName(), Vector3.zero, Quaternion.identity);
				cleanseEffect.transform.parent = transform;
				cleanseEffect.transform.localRotation = Quaternion.identity;
				cleanseEffect.transform.localPosition = Vector3.zero;
				cleanseEffect.GetComponent<CleanseEffect>().Init();
				
				RemoveAfflictions();
				GameSceneManager.instance.ShowLowerMessage("CLEANSED!", 2, Color.white);
				break;
				
			case Bonus.Type.Shield:
				GameSceneManager.instance.ShowLowerMessage("SHIELDED!", 2, Color.white);
				
				ApplyEffect(currentPotionBonus);
				break;
				
			case Bonus.Type.AttackSpeed:
				ApplyEffect(currentPotionBonus);
				break;
			}
		}
	}
	
	
	
	
	private void TriggerEndDrinkAction(){
		// Returns to ACTIVE, then uses the next queued item if there is one; target selection runs
		// only when nothing was used.
		if (state == CharacterState.DRINKING){
			state = CharacterState.ACTIVE;
		}
		
		anim.SetBool("isDrinking", false);
		
		if (!CheckQueuedUseItem()){
			CheckTargets();
		}
	}
	
	
	
	
	
	protected override void ApplyAttackSpeed (AttackableEffect effect) {
		base.ApplyAttackSpeed (effect);
		// The new attack speed reaches the animator at once only mid-attack.
		if (isAttacking) {
			anim.speed = attackSpeed;
		}
	}
	
	
	
	protected override void ApplyShield (AttackableEffect effect) {
		base.ApplyShield (effect);
	}
	
	
	
	
	protected override void Die (HealthUpdateInfo info) {
		base.Die (info);
		
		// Only living states start dying, so a second Die call does not restart the sequence.
		// WakeFromStun clears any stun indicator first, and the state then becomes DYING.
		if (state == CharacterState.ACTIVE || state == CharacterState.STUNNED || state == CharacterState.DRINKING) {
			WakeFromStun();
			
			state = CharacterState.DYING;
			
			// About 30% of deaths pick the V4 animation; the rest use the short one.
			if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.3f){
				deathAnimName = "Main Male Die V4";
				deathAnimId = "DieV4";
			}
			else{
				deathAnimId = "MainMaleDieShort";
			}
			
			isCheckDeathAnim = true;
			
			StartCoroutine(DieCo());
		}
	}
	
	
	
	protected virtual IEnumerator DieCo(){
		// The body leaves collisions and the attacker list at once, so other units stop seeing it
		// before the animation finishes.
		collider.enabled = false;
		
		GameSceneManager.instance.RemoveAttacker(this);
		
		rigidbody.isKinematic = true;
		rigidbody.useGravity = false;
		DisableAttack();
		
		audio.PlayOneShot(AudioCache.GetClip("unit_death"));
		anim.SetBool(deathAnimId, true);
		
		yield return new WaitForSeconds(3);
		
		// The body sinks and is released only while a hero exists and has not won; otherwise it
		// stays in place as DEAD.
		state = CharacterState.DEAD;
		
		if (GameSceneManager.instance.hero != null && GameSceneManager.instance.hero.state != CharacterState.VICTORY){
			// Queues a one-unit downward move with a 5 s delay over 1.3 s, then releases the
			// object through DestroyPrefab after 1.3 s.
			iTween.MoveBy(gameObject, iTween.Hash("delay", 5f, "amount", Vector3.down / 1, 
			                                        "time", 1.3f, "easetype", iTween.EaseType.linear));
			yield return new WaitForSeconds(1.3f);
			
			
			DestroyPrefab(this);
		}
	}
	
	
	
	
	
	protected virtual void UpdateRunSpeed(){
		// Only mobile units drive the run blend.
		if (mobility == CharacterMobility.MOBILE){
			anim.SetFloat("Speed", walkSpeed * walkSpeedFactor);
		}
	}
	
	
	
	protected virtual void Reset () {
		anim.SetBool("isReset", false);
		
		avgDistMoves.Clear();
		isAvgCountActive = false;
		
		isCheckDeathAnim = false;
		isIgnoringTargets = false;
		maxSpeed = 1;
		
		anim.SetFloat("Speed", 0);
		
		ClearUp ();
	}
	
	
	
	public virtual void LateUpdate () {
		lastPos = transform.position;
	}
	
	
	
	protected override void Update () {
		
		base.Update();
		
		// INTRO runs the same movement logic as ACTIVE.
		if (state == CharacterState.ACTIVE || state == CharacterState.INTRO) {
			if (currentTarget != null){
				// Distances use only X and Z, so height differences do not count toward arrival or
				// range.
				heightDiff = transform.position.y - currentTarget.transform.position.y;
				
				float xDiffTarget = transform.position.x - currentTarget.targetPosition.position.x;
				float zDiffTarget = transform.position.z - currentTarget.targetPosition.position.z;
				distanceToTarget = Mathf.Sqrt(xDiffTarget*xDiffTarget + zDiffTarget*zDiffTarget);
			}
			
			float xDiffDestination = transform.position.x - currentDestination.x;
			float zDiffDestination = transform.position.z - currentDestination.z;
			distanceToDestination = Mathf.Sqrt(xDiffDestination*xDiffDestination + zDiffDestination*zDiffDestination);
			
			if (currentTarget != null){
				isIgnoringTargets = false;
			}
			else if (mobility == CharacterMobility.MOBILE){
				// Beyond 0.8 units the unit accelerates toward the destination; within that range
				// CheckCloseDestination advances or ends the path.
				if (distanceToDestination > 0.8f) {
					
					if (chaseTarget != null && Time.time - lastChaseSearchMark > 0.75f){
						CalculateChaseTarget();
					}
					
					walkSpeed += acceleration;
					float cached = maxSpeed;
					if (currentTarget == null){
					}
					if (walkSpeed > cached){
						walkSpeed = cached;
					}

					// If the summed recent movement drops below 0.1 while walking, the unit is
					// treated as stuck. It looks for targets again and, if none is found, stops
					// where it stands.
					if (isAvgCountActive && state == CharacterState.ACTIVE && GetAvgDistance() < 0.1f) {
						isAvgCountActive = false;
						isIgnoringTargets = false;
						CheckTargets();
						
						if (currentTarget == null){
							currentDestination = transform.position;
						}
					}
				}
				else{
					CheckCloseDestination();
				}
			}
			
			if (mobility == CharacterMobility.MOBILE){
				// A nearly stopped unit becomes kinematic so physics contacts cannot push it.
				rigidbody.isKinematic = walkSpeed < 0.1f;
			}
			
			UpdateRunSpeed();
			
			if (currentTarget != null){
				AimAtTarget();
			}
			else if (distanceToDestination > 0.5f){
				LookAtDestination();
			}
			
			float distMove = Vector3.Distance(transform.position, lastPos);
			// Each sample is scaled by deltaTime × 30, which is 1 at 30 fps. Once the warm-up mark
			// passes, one entry leaves per frame so the window length stays fixed.
			avgDistMoves.Enqueue(distMove * (Time.deltaTime * 30));
			if (Time.time > avgMarkTime) {
				isAvgCountActive = true;
				avgDistMoves.Dequeue();
			}
		}
		else if (state == CharacterState.DYING){
			
			//I think sometimes the unity animator doesn't transition correctly
			//This is to force it the game know the transition is done before going further
			if (isCheckDeathAnim){
				AnimatorStateInfo stateInfo = anim.GetNextAnimatorStateInfo(0);
				if (stateInfo.IsName("Base Layer.Main Male Die V3")){
					isCheckDeathAnim = false;
					// The death bool is reset as soon as the transition toward any death state is
					// seen.
					anim.SetBool(deathAnimId, false);
				}
				else if (stateInfo.IsName("Base Layer.Main Male Die V4")){
					isCheckDeathAnim = false;
					anim.SetBool(deathAnimId, false);
				}
				else if (stateInfo.IsName("Base Layer.Main Male Die")){
					isCheckDeathAnim = false;
					anim.SetBool(deathAnimId, false);
				}
				else if (stateInfo.IsName("Base Layer.Main Male Die Short")){
					isCheckDeathAnim = false;
					anim.SetBool(deathAnimId, false);
				}
			}
		}
		else if (state == CharacterState.VICTORY){
			
			//I think sometimes the unity animator doesn't transition correctly
			//This is to force it the game know the transition is done before going further
			if (isCheckVictoryAnim){
				AnimatorStateInfo stateInfo = anim.GetNextAnimatorStateInfo(0);
				if (stateInfo.IsName("Base Layer.Victory V1")){
					isCheckVictoryAnim = false;
					anim.SetBool("isVictory", false);
				}
			}
		}
		else if (state == CharacterState.STUNNED){
			// Wake-up is polled here rather than timed by a coroutine.
			if (Time.time > stunEndMark){
				WakeFromStun();
			}
		}
	}
	
	
	
	protected virtual void CheckCloseDestination () {
		bool isMovedNextPathfind = MoveNextPathfinding();
			
		// No waypoints left means the final point has been reached. A chase is recalculated,
		// ignored targets are resumed, and the unit brakes.
		if (!isMovedNextPathfind){
			if (chaseTarget != null){
				CalculateChaseTarget();
			}
				
			if (isIgnoringTargets){
				isIgnoringTargets = false;
				
				CheckTargets();
			}
			
			SlowDownAtTarget();
		}
	}
	
	

	
	protected void SlowDownAtTarget(){
		// Removes a fraction of the speed each frame, with a divisor of 3 / (deltaTime × 30). At
		// 30 fps that is a third, so 0.9 becomes 0.6; at 60 fps it is a sixth.
		walkSpeed = walkSpeed + (0 - walkSpeed) / (3 / (Time.deltaTime * 30));
	}
	
	
	
	/// <summary>
	/// Sum over the whole window, not a mean, so the thresholds of 0.1 and 0.2 depend on its
	/// length.
	/// </summary>
	protected float GetAvgDistance() {
		float distMoved = 0;
		foreach (float val in avgDistMoves) {
			distMoved += val;
		}
		return distMoved;
	}
	
	
	
	protected override void ApplyRunSpeed(AttackableEffect effect){
		base.ApplyRunSpeed(effect);
		walkSpeedFactor = effect.bonus.amount;
	}
	
	
	
	protected override void ResetRunSpeed(){
		base.ResetRunSpeed();
		walkSpeedFactor = 1;
	}
	
	
	
	
	
	/// <summary>
	/// Override point for reusing a body texture. The base returns null, so every outfit call
	/// builds a new texture here.
	/// </summary>
	protected virtual Texture2D GetExistingBodyTexture(){
		return null;
	}
	
	
	
	protected virtual void SetExistingBodyTexture(Texture2D texture){
		
	}
	
	
	
	protected virtual void GenerateOutfit(){
		// Teams other than attack and defence keep whatever materials were set before.
		if (team.type == TeamType.ATTACK){
			mainBodyMaterial = attackerMaterial;
			hairMaterial = attackerHairMaterial;
		}
		else if (team.type == TeamType.DEFENCE){
			mainBodyMaterial = defenderMaterial;
			hairMaterial = defenderHairMaterial;
		}
		
		if (team.faction == FactionType.CORRUPTED){
			hairMaterial = GlobalAssetManager.GetInstance().corruptedHairMaterial;
		}
		
		hair.GetComponent<MeshRenderer>().sharedMaterial = hairMaterial;
		
		// Hero body materials are never replaced.
		if (type != UnitInfo.Type.Hero){
			mainBody.GetComponent<SkinnedMeshRenderer>().sharedMaterial = mainBodyMaterial;
		}
		
		mainTexture = GetExistingBodyTexture();
		if (mainTexture == null){
			switch (this.team.faction){
			case FactionType.NORMAL:
				// A normal-faction texture is a copy of baseTexture, tinted in place by Colourise.
				// Corrupted units load a ready texture named after the unit type from Resources.
				mainTexture = Instantiate(baseTexture) as Texture2D;
				mainBodyMaterial.mainTexture = mainTexture;
				
				Colourise(team.colour1, team.colour2, team.hairColour);
				break;
			case FactionType.CORRUPTED:
				mainTexture = Resources.Load(type.ToString() + "_Corrupted") as Texture2D;
				break;
			}
			SetExistingBodyTexture(mainTexture);
		}
		mainBodyMaterial.mainTexture = mainTexture;
	}
	
	
	[ContextMenu("Refresh Colour")]
	public void Colourise(Color colour1, Color colour2, Color hairColour){
		hairMaterial.color = hairColour;
		
		int width = mainTexture.width;
		int height = mainTexture.height;
		
		// Pixel-space orthographic projection with the top edge at y = 0, so the overlays drawn
		// next line up with the texture's pixels.
		Matrix4x4 m = Matrix4x4.Ortho(0, width, height, 0, -1, 1);
		GL.LoadIdentity();
		GL.LoadProjectionMatrix(m);
		
		RenderTexture temp = RenderTexture.GetTemporary(width, height, 16);
		RenderTexture.active = temp;
		
		// Starts from the untinted base, then draws each overlay tinted by the clothing shader
		// with alpha forced to 1. A null overlay is skipped.
		Graphics.Blit(baseTexture, temp);
		
		float w = width;
		float h = height;
		
		Material mat1 = new Material(Shader.Find("Custom/ClothingShader"));
		colour1.a = 1;
		mat1.color = colour1;
		Texture overlay1 = overlayTexture1;
		if (overlay1 != null){
			Rect rect1 = new Rect(0, 0, overlay1.width, overlay1.height);
			Graphics.DrawTexture(rect1, overlay1, mat1);
		}
		
		Material mat2 = new Material(Shader.Find("Custom/ClothingShader"));
		colour2.a = 1;
		mat2.color = colour2;
		Texture overlay2 = overlayTexture2;
		if (overlay2 != null){
			Rect rect2 = new Rect(0, 0, overlay2.width, overlay2.height);
			Graphics.DrawTexture(rect2, overlay2, mat2);
		}
		
		// Copies the composited render target back into mainTexture, which must be at least as
		// large as the render texture.
		mainTexture.ReadPixels(new Rect(0,0,width,height), 0, 0, false);
		mainTexture.Apply();
		
		temp.DiscardContents();
		RenderTexture.ReleaseTemporary(temp);
		
		Resources.UnloadUnusedAssets();
	}
	
	
	
	/// <summary>
	/// Returns the asset references from GlobalAssetManager, not new instances; other unit types
	/// give null.
	/// </summary>
	public static GameObject GetSinglePrefab(UnitInfo.Type unitType){
		switch ((UnitInfo.Type)unitType){
		case UnitInfo.Type.Soldier:
			return GlobalAssetManager.GetInstance().soldier.gameObject;
		case UnitInfo.Type.Archer:
			return GlobalAssetManager.GetInstance().archer.gameObject;
		case UnitInfo.Type.Mage:
			return GlobalAssetManager.GetInstance().mage.gameObject;
		case UnitInfo.Type.Champion:
			return GlobalAssetManager.GetInstance().champion.gameObject;
		default:
			return null;
		}
	}
	
	
	
	/// <summary>
	/// Soldier, Archer and Mage come from the Spawner2 pool, while Champion is instantiated from
	/// Resources. DestroyPrefab follows the same split.
	/// </summary>
	public static GameObject GetPrefab(UnitInfo.Type unitType){
		switch ((UnitInfo.Type)unitType){
			case UnitInfo.Type.Soldier:
				return Spawner2.SpawnByName("ForestSoldier", Vector3.zero, Quaternion.identity);
			case UnitInfo.Type.Archer:
				return Spawner2.SpawnByName("ForestArcher", Vector3.zero, Quaternion.identity);
			case UnitInfo.Type.Mage:
				return Spawner2.SpawnByName("ForestMage", Vector3.zero, Quaternion.identity);
			case UnitInfo.Type.Champion:
				return Instantiate(Resources.Load("Prefabs/Forest/People/ForestChampion"), Vector3.zero, Quaternion.identity) as GameObject;
			default:
				return null;
		}
	}
	
	
	
	/// <summary>
	/// Always instantiates a new object from Resources, with no pooling.
	/// </summary>
	public static GameObject GetInstance(UnitInfo.Type unitType){
		switch ((UnitInfo.Type)unitType){
			case UnitInfo.Type.Soldier:
				return Instantiate(Resources.Load("Prefabs/Forest/People/ForestSoldier"), Vector3.zero, Quaternion.identity) as GameObject;
			case UnitInfo.Type.Archer:
				return Instantiate(Resources.Load("Prefabs/Forest/People/ForestArcher"), Vector3.zero, Quaternion.identity) as GameObject;
			case UnitInfo.Type.Mage:
				return Instantiate(Resources.Load("Prefabs/Forest/People/ForestMage"), Vector3.zero, Quaternion.identity) as GameObject;
			case UnitInfo.Type.Champion:
				return Instantiate(Resources.Load("Prefabs/Forest/People/ForestChampion"), Vector3.zero, Quaternion.identity) as GameObject;
			default:
				return null;
		}
	}
	
	
	
	public static void DestroyPrefab(Character unit){
		// Pooled types go back to Spawner2 and Champion is destroyed. Any other type is left
		// untouched.
		switch (unit.type){
			case UnitInfo.Type.Soldier:
				Spawner2.Destroy2(unit.gameObject);
				break;
			case UnitInfo.Type.Archer:
				Spawner2.Destroy2(unit.gameObject);
				break;
			case UnitInfo.Type.Mage:
				Spawner2.Destroy2(unit.gameObject);
				break;
			case UnitInfo.Type.Champion:
				Destroy(unit.gameObject);
				break;
		}
	}
	
	
	
	public virtual void TriggerAudio (string id) {
		if (id == "footstep") {
			// Footsteps are dropped when recent movement sums below 0.2, so an almost stationary
			// unit makes no step sounds.
			if (GetAvgDistance() < 0.2f) {
				return;
			}
		}
		
		audio.PlayOneShot(AudioCache.GetClip(id));
	}
}
