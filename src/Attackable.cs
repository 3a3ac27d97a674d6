/*
 * Gives any object placed on the hex grid stats, health, timed effects and a death sequence.
 * SetHexEntity passes the definition to SetDef, whose ApplyLevel rebuilds armour and start health
 * from the codex level plus boost bonuses and reruns whenever the definition raises an update.
 * ActivateForGame then builds a Health component from those values, so SetDef must come first, and
 * ApplyTeam must run before death because Die reads the team. Health loss leads to Die, which
 * frees hexes, drops loot, marks the definition destroyed and raises OnDie. Effects are kept in
 * appliedEffects, ticked or expired in Update, and their behaviour comes from virtual hooks that
 * subclasses fill in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Attackable : MonoBehaviour
{
	public enum MaterialType
	{
		WOOD,
		FLESH,
		STONE
	}
	public enum ViewMode
	{
		GAME,
		EDITOR
	}
	public enum Reachability
	{
		REACHABLE,
		UNREACHABLE
	}

	/// <summary>
	/// Raised from Die after the hexes, loot and destroyed flag have been handled; Attacker
	/// subscribes so it can drop targets that die.
	/// </summary>
	public delegate void Died(Attackable go, HealthUpdateInfo info);

	public Attackable.MaterialType materialType = Attackable.MaterialType.FLESH;
	public HealthBar bar;
	public Transform targetPosition;
	public Transform itemSpawnLocation;
	public Transform modelLocation;
	/// <summary>
	/// Replaced as a whole by ApplyHexLocations and passed to hexGrid.ResetHexes when a defence
	/// object dies or is activated already destroyed.
	/// </summary>
	protected List<Hex> hexLocations = new List<Hex>();
	protected BasicDef def;
	protected Client.Data.Codex.Level level;
	protected Client.Data.Codex.Level previousLevel;
	/// <summary>
	/// Level health plus health bonuses; it is handed to Health only inside ActivateForGame, so a
	/// later ApplyLevel changes this value but not an existing Health.
	/// </summary>
	protected float startHealth;
	protected bool isSilhouetted;
	protected bool isDoingTestAction;
	public bool isHeroOnly;
	protected Attackable.ViewMode viewMode;
	public GameObject[] upgradeModels;
	/// <summary>
	/// SetHexEntity can only set this to UNREACHABLE (when the hex's walkable value is 0); nothing
	/// in this class sets REACHABLE.
	/// </summary>
	public Attackable.Reachability reachability = Attackable.Reachability.UNREACHABLE;
	/// <summary>
	/// Active timed effects; every loop that can remove entries walks it backwards so removal
	/// during iteration skips nothing.
	/// </summary>
	protected List<AttackableEffect> appliedEffects = new List<AttackableEffect>();
	protected bool isEffectResistant;
	protected bool isPoisoned;
	protected float poisonAmount;
	protected float lastPoisonMark;
	protected float poisonInterval;
	protected GameObject poisonIndicator;
	protected GameObject shieldEffect;
	public event Attackable.Died OnDie;

	public Team team
	{
		get;
		protected set;
	}

	public Health health
	{
		get;
		protected set;
	}

	public Client.Data.Codex.PlaceableInfo.Type placeableId
	{
		get;
		private set;
	}

	public float armour
	{
		get;
		protected set;
	}

	public float magicArmour
	{
		get;
		protected set;
	}

	public float corruptedMagicArmour
	{
		get;
		protected set;
	}

	public float fireArmour
	{
		get;
		protected set;
	}

	public HexEntity hexEntity
	{
		get;
		protected set;
	}

	public BasicDef definition
	{
		get { return this.def; }
		set { this.def = value; }
	}

	public bool isTargetable
	{
		get;
		protected set;
	}

	public GameObject currentModel
	{
		get;
		private set;
	}

	public Client.Data.Codex.Bonus applyPoisonBonus
	{
		get;
		protected set;
	}

	public Client.Data.Codex.Bonus applySlowBonus
	{
		get;
		protected set;
	}

	protected virtual void Awake()
	{
		this.isTargetable = true;
	}

	protected virtual void Start()
	{
	}

	public void SetMode(bool isEditor)
	{
		this.viewMode = ((!isEditor) ? Attackable.ViewMode.GAME : Attackable.ViewMode.EDITOR);
	}

	/// <summary>
	/// Each call adds another Team component and points team at the newest one.
	/// </summary>
	public virtual void ApplyTeam(TeamInfo teamInfo)
	{
		this.team = base.gameObject.AddComponent<Team>();
		this.team.Populate(teamInfo);
	}

	/// <summary>
	/// The entity must be a Placeable, otherwise the as-cast yields null and reading id throws.
	/// </summary>
	public virtual void SetHexEntity(HexEntity hexEntity)
	{
		this.hexEntity = hexEntity;
		this.placeableId = (hexEntity as Placeable).id;
		if (hexEntity.hexPosition.walkable == 0)
		{
			this.reachability = Attackable.Reachability.UNREACHABLE;
		}
		this.SetDef(hexEntity.definition);
	}

	/// <summary>
	/// The same handler is attached to both events; each call adds another pair of subscriptions,
	/// and ClearUp(true) removes one pair.
	/// </summary>
	public virtual void SetDef(BasicDef basicDef)
	{
		this.def = basicDef;
		this.def.onLevelUpdated += new Action(this.HandleOnDefLevelUpdated);
		this.def.onUpdated += new Action(this.HandleOnDefLevelUpdated);
		this.ApplyLevel();
	}

	protected virtual void HandleOnDefLevelUpdated()
	{
		this.ApplyLevel();
	}

	/// <summary>
	/// Requires a PlaceableDef. A level above the codex maximum is written back to the definition,
	/// e.g. level 7 with maxLevel 5 becomes 5 and levels[5] is used. All values restart from the
	/// level's base numbers before bonuses are added, so rerunning on every update does not pile
	/// bonuses on top of earlier ones.
	/// </summary>
	protected virtual void ApplyLevel()
	{
		PlaceableDef placeableDef = this.def as PlaceableDef;
		Client.Data.Codex.PlaceableInfo placeableInfo = Client.Data.Codex.CodexDefences.instance.Get(placeableDef.type);
		if (this.def.level > placeableInfo.maxLevel)
		{
			this.def.level = placeableInfo.maxLevel;
		}
		this.level = placeableInfo.levels[this.def.level];
		this.level.stats.ForEach(delegate(Client.Data.Codex.GenericStat stat)
		{
			stat.Reset();
		});
		this.startHealth = this.level.health;
		this.armour = this.level.armour;
		this.magicArmour = this.level.magicArmour;
		this.corruptedMagicArmour = this.level.corruptedMagicArmour;
		this.fireArmour = this.level.fireArmour;
		// Every bonus of every boost, at the boost's current level, is stacked through ApplyBonus.
		foreach (Client.Data.BoostDef current in placeableDef.boosts)
		{
			foreach (Client.Data.Codex.Bonus current2 in current.GetLevelInfo().bonuses)
			{
				this.ApplyBonus(current2);
			}
		}
	}

	/// <summary>
	/// Returns the first bonus of the given type in boost order, or null when no boost has one.
	/// </summary>
	protected Client.Data.Codex.Bonus GetBoostBonus(Client.Data.Codex.Bonus.Type bonusType)
	{
		PlaceableDef placeableDef = this.def as PlaceableDef;
		foreach (Client.Data.BoostDef current in placeableDef.boosts)
		{
			foreach (Client.Data.Codex.Bonus current2 in current.GetLevelInfo().bonuses)
			{
				if (current2.type == bonusType)
				{
					return current2;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Armour bonuses add flat amounts; PoisonChance and Slow keep only the last such bonus seen;
	/// types not listed are ignored.
	/// </summary>
	private void ApplyBonus(Client.Data.Codex.Bonus bonus)
	{
		switch (bonus.type)
		{
		case Client.Data.Codex.Bonus.Type.Armour:
			this.armour += bonus.amount;
			break;
		case Client.Data.Codex.Bonus.Type.MagicArmour:
			this.magicArmour += bonus.amount;
			break;
		case Client.Data.Codex.Bonus.Type.CorruptedMagicArmour:
			this.corruptedMagicArmour += bonus.amount;
			break;
		case Client.Data.Codex.Bonus.Type.FireArmour:
			this.fireArmour += bonus.amount;
			break;
		case Client.Data.Codex.Bonus.Type.HealthFixed:
		{
			Client.Data.Codex.GenericStat genericStat = this.level.stats.Find((Client.Data.Codex.GenericStat obj) => obj.type == Client.Data.Codex.GenericStat.Type.Health);
			this.startHealth += bonus.amount;
			break;
		}
		case Client.Data.Codex.Bonus.Type.HealthPer:
		{
			Client.Data.Codex.GenericStat genericStat = this.level.stats.Find((Client.Data.Codex.GenericStat obj) => obj.type == Client.Data.Codex.GenericStat.Type.Health);
			// The percentage is taken of the level's base health, not the running total: base 200
			// with two 10% bonuses gives 200 + 20 + 20 = 240.
			this.startHealth += this.level.health * (bonus.amount / 100f);
			break;
		}
		case Client.Data.Codex.Bonus.Type.EffectResist:
			this.isEffectResistant = true;
			break;
		case Client.Data.Codex.Bonus.Type.PoisonChance:
			this.applyPoisonBonus = bonus;
			break;
		case Client.Data.Codex.Bonus.Type.Slow:
			this.applySlowBonus = bonus;
			break;
		}
	}

	public List<Hex> GetHexLocations()
	{
		return this.hexLocations;
	}

	/// <summary>
	/// amount is a percent chance: with amount 25 a roll in 0 to 100 returns the bonus about a
	/// quarter of the time, and with amount 0 it returns null.
	/// </summary>
	protected Client.Data.Codex.Bonus GetPoison()
	{
		if (this.applyPoisonBonus == null)
		{
			return null;
		}
		float num = UnityEngine.Random.Range(0f, 100f);
		if (num < this.applyPoisonBonus.amount)
		{
			return this.applyPoisonBonus;
		}
		return null;
	}

	/// <summary>
	/// upgradeModels is indexed by the definition's level, so it needs an entry for every level
	/// that can be reached. The old model is destroyed first, and the new one copies the prefab's
	/// rotation and scale and sits at modelLocation's local position or the origin.
	/// </summary>
	public virtual void RefreshModel()
	{
		if (this.upgradeModels.Length > 0)
		{
			if (this.currentModel != null)
			{
				UnityEngine.Object.Destroy(this.currentModel);
			}
			this.currentModel = (UnityEngine.Object.Instantiate(this.upgradeModels[this.def.level], Vector3.zero, Quaternion.identity) as GameObject);
			this.currentModel.transform.parent = base.transform;
			this.currentModel.transform.localPosition = ((!(this.modelLocation != null)) ? Vector3.zero : this.modelLocation.localPosition);
			this.currentModel.transform.localRotation = this.upgradeModels[this.def.level].transform.localRotation;
			this.currentModel.transform.localScale = this.upgradeModels[this.def.level].transform.localScale;
			if (base.GetComponent<DestructibleObject>() != null)
			{
				base.GetComponent<DestructibleObject>().liveMesh = this.currentModel;
			}
		}
		else if (base.GetComponent<DestructibleObject>() != null)
		{
			// Without upgrade models the whole object serves as the destructible's live mesh.
			base.GetComponent<DestructibleObject>().liveMesh = base.gameObject;
		}
	}

	public virtual void ApplyHexLocations(List<Hex> hexLocations)
	{
		this.hexLocations = hexLocations;
	}

	public virtual void ProcessSpawnCache()
	{
	}

	public virtual void DoTestAction()
	{
		this.isDoingTestAction = true;
	}

	public virtual void ResetTestAction()
	{
		this.isDoingTestAction = false;
	}

	public virtual void ClearUp()
	{
		this.ClearUp(true);
	}

	/// <summary>
	/// With isRemoveListeners true it detaches the definition handlers added in SetDef; a null
	/// definition ends the call early.
	/// </summary>
	public virtual void ClearUp(bool isRemoveListeners)
	{
		if (isRemoveListeners)
		{
			if (this.def == null)
			{
				return;
			}
			this.def.onLevelUpdated -= new Action(this.HandleOnDefLevelUpdated);
			this.def.onUpdated -= new Action(this.HandleOnDefLevelUpdated);
		}
	}

	public virtual void ActivateForEditor()
	{
	}

	public virtual void DeactivateForEditor()
	{
	}

	/// <summary>
	/// Adds the AudioSource that the health and death handlers play through and builds Health from
	/// the values ApplyLevel computed. GetComponentInChildren also checks this object itself. A
	/// definition already flagged destroyed is destroyed at once, and its hexes are freed.
	/// </summary>
	public virtual void ActivateForGame()
	{
		base.gameObject.AddComponent<AudioSource>();
		base.gameObject.layer = LayerMask.NameToLayer("Attackable");
		this.health = base.gameObject.AddComponent<Health>();
		this.health.Init(this.startHealth, this.armour, this.magicArmour, this.corruptedMagicArmour, this.fireArmour);
		this.health.OnHealthUpdated += new Health.HealthUpdated(this.HandleOnHealthUpdated);
		this.health.OnHealthLost += new Health.HealthLost(this.HandleOnHealthLost);
		if (this.bar != null)
		{
			this.bar.Init(this.health);
		}
		DestructibleObject componentInChildren = base.GetComponentInChildren<DestructibleObject>();
		if (componentInChildren != null)
		{
			componentInChildren.Init(this.health);
			if ((this.def as PlaceableDef).isDestroyed)
			{
				componentInChildren.ManualDestroy();
				GameSceneManager.instance.terrain.hexGrid.ResetHexes(this.hexLocations);
			}
		}
	}

	public virtual void DeactivateForGame()
	{
	}

	/// <summary>
	/// Shows a notification for every health change and plays an impact sound only for arrow
	/// damage.
	/// </summary>
	protected virtual void HandleOnHealthUpdated(int health, float percent, HealthUpdateInfo info)
	{
		GameSceneManager.instance.ShowHealthUpdateNotification(this, info);
		if (info.sourceType == HealthDamageSource.ARROW)
		{
			base.audio.PlayOneShot(AudioCache.GetClip("arrow_impact"));
		}
	}

	protected virtual void HandleOnHealthLost(GameObject go, HealthUpdateInfo info)
	{
		GameSceneManager.instance.ShowHealthUpdateNotification(this, info);
		this.Die(info);
	}

	/// <summary>
	/// Handlers are detached first so later health events cannot call Die again. Only the DEFENCE
	/// team frees hexes and drops loot. The destroyed flag makes a later ActivateForGame destroy
	/// the object straight away. OnDie is raised last so listeners see the updated state.
	/// </summary>
	protected virtual void Die(HealthUpdateInfo info)
	{
		this.health.OnHealthUpdated -= new Health.HealthUpdated(this.HandleOnHealthUpdated);
		this.health.OnHealthLost -= new Health.HealthLost(this.HandleOnHealthLost);
		if (base.audio != null)
		{
			base.audio.Play();
		}
		if (this.team.type == TeamType.DEFENCE)
		{
			GameSceneManager.instance.terrain.hexGrid.ResetHexes(this.hexLocations);
			this.CreateLoot();
		}
		if (this.def is PlaceableDef)
		{
			(this.def as PlaceableDef).isDestroyed = true;
		}
		if (this.OnDie != null)
		{
			this.OnDie(this, info);
		}
	}

	/// <summary>
	/// No loot is made without a spawn location. Each ItemDef is expanded into one DropItem per
	/// unit and its amount is counted down on the definition itself: amount 3 gives three DropItems
	/// and leaves amount 0, so a second call for the same definition drops nothing.
	/// </summary>
	protected virtual void CreateLoot()
	{
		if (this.itemSpawnLocation == null)
		{
			return;
		}
		List<DropItem> dropItems = new List<DropItem>();
		List<Client.Data.ItemDef> dropItems2 = new List<Client.Data.ItemDef>();
		if (this.def is PlaceableDef)
		{
			dropItems2 = (this.def as PlaceableDef).dropItems;
		}
		dropItems2.ForEach(delegate(Client.Data.ItemDef item)
		{
			while (item.amount > 0)
			{
				dropItems.Add(new DropItem
				{
					itemId = item.itemId
				});
				item.amount--;
			}
		});
		Messenger<ItemGenerationInfo>.postMessage(GameMessageType.OnItemsGenerated, new ItemGenerationInfo
		{
			delay = 0.2f,
			location = this.itemSpawnLocation,
			items = dropItems
		});
	}

	/// <summary>
	/// Renderers whose names end in "Effect" are left alone; every material slot of the others is
	/// set to the silhouette material.
	/// </summary>
	public virtual void ApplySilhouette(Material silhouette)
	{
		this.isSilhouetted = true;
		Renderer[] componentsInChildren = base.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			Renderer renderer = componentsInChildren[i];
			if (!renderer.name.EndsWith("Effect"))
			{
				Material[] array = new Material[renderer.materials.Length];
				for (int j = 0; j < array.Length; j++)
				{
					array[j] = silhouette;
				}
				renderer.materials = array;
			}
		}
	}

	/// <summary>
	/// New effects store a clone of the bonus, while refreshed ones take the caller's bonus
	/// directly. Poison and slow are refused while the health is shielded; attack speed and shield
	/// are not. Slow and attack speed last amount2 seconds and shield lasts amount seconds; a
	/// repeat resets the end time rather than adding a second entry. Only newly created effects are
	/// added to the list, and other bonus types do nothing.
	/// </summary>
	public void ApplyEffect(Client.Data.Codex.Bonus bonus)
	{
		AttackableEffect attackableEffect = null;
		AttackableEffect effectByType = null;
		Client.Data.Codex.Bonus bonus2 = bonus.Clone();
		switch (bonus.type)
		{
		case Client.Data.Codex.Bonus.Type.PoisonChance:
			if (this.health.GetShielded())
			{
				return;
			}
			if (this.GetEffectByType(Client.Data.Codex.Bonus.Type.Poison) != null)
			{
				return;
			}
			// Renaming the clone to Poison is what lets the check above and RemoveAfflictions find
			// it.
			bonus2.type = Client.Data.Codex.Bonus.Type.Poison;
			attackableEffect = new AttackableEffect
			{
				bonus = bonus2,
				startMark = Time.time,
				nextActionMark = Time.time + bonus.amount3
			};
			// Poison has no real time limit, so it lasts until it is removed by type.
			attackableEffect.endMark = Time.time + 999999f;
			// Needs targetPosition set; the position given here is overwritten by the local
			// placement just below.
			this.poisonIndicator = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Forest/Effects/PoisonEffect"), this.targetPosition.localPosition + Vector3.up * 1.2f, Quaternion.identity) as GameObject);
			this.poisonIndicator.transform.parent = base.transform;
			this.poisonIndicator.transform.forward = Vector3.up;
			this.poisonIndicator.transform.localPosition = Vector3.up * 2f;
			this.poisonIndicator.transform.localScale = Vector3.one * 1.6f;
			// The first poison tick hits at once, and later ticks are scheduled by DoEffect.
			this.DoEffect(attackableEffect);
			break;
		case Client.Data.Codex.Bonus.Type.AttackSpeed:
			effectByType = this.GetEffectByType(Client.Data.Codex.Bonus.Type.AttackSpeed);
			if (effectByType != null)
			{
				effectByType.bonus = bonus;
				effectByType.endMark = Time.time + bonus.amount2;
				this.ApplyAttackSpeed(effectByType);
			}
			else
			{
				attackableEffect = new AttackableEffect
				{
					bonus = bonus2,
					startMark = Time.time,
					endMark = Time.time + bonus.amount2
				};
				this.ApplyAttackSpeed(attackableEffect);
			}
			break;
		case Client.Data.Codex.Bonus.Type.Slow:
			if (this.health.GetShielded())
			{
				return;
			}
			effectByType = this.GetEffectByType(Client.Data.Codex.Bonus.Type.Slow);
			if (effectByType != null)
			{
				effectByType.bonus = bonus;
				effectByType.endMark = Time.time + bonus.amount2;
				this.ApplyRunSpeed(effectByType);
			}
			else
			{
				attackableEffect = new AttackableEffect
				{
					bonus = bonus2,
					startMark = Time.time,
					endMark = Time.time + bonus.amount2
				};
				this.ApplyRunSpeed(attackableEffect);
			}
			break;
		case Client.Data.Codex.Bonus.Type.Shield:
			effectByType = this.GetEffectByType(Client.Data.Codex.Bonus.Type.Shield);
			if (effectByType != null)
			{
				effectByType.bonus = bonus;
				effectByType.endMark = Time.time + bonus.amount;
				this.ApplyShield(effectByType);
			}
			else
			{
				attackableEffect = new AttackableEffect
				{
					bonus = bonus2,
					startMark = Time.time,
					endMark = Time.time + bonus.amount
				};
				this.ApplyShield(attackableEffect);
			}
			break;
		}
		if (attackableEffect != null)
		{
			this.appliedEffects.Add(attackableEffect);
		}
	}

	/// <summary>
	/// Poison deals amount2 nature damage and schedules the next tick amount3 seconds later. Other
	/// effects leave nextActionMark at 0, so Update calls this every frame while they last, which
	/// makes DoSlow run every frame during a slow.
	/// </summary>
	protected void DoEffect(AttackableEffect effect)
	{
		Client.Data.Codex.Bonus.Type type = effect.bonus.type;
		if (type != Client.Data.Codex.Bonus.Type.Poison)
		{
			if (type == Client.Data.Codex.Bonus.Type.Slow)
			{
				this.DoSlow(effect);
			}
		}
		else
		{
			this.health.Deplete(new HealthUpdateInfo
			{
				sourceType = HealthDamageSource.POISON,
				amount = effect.bonus.amount2,
				damageType = HealthDamageType.NATURE
			});
			effect.nextActionMark = Time.time + effect.bonus.amount3;
		}
	}

	protected bool DoesEffectExist(Client.Data.Codex.Bonus.Type type)
	{
		return this.GetEffectByType(type) != null;
	}

	/// <summary>
	/// Searches newest first, so the most recently added match is returned.
	/// </summary>
	protected AttackableEffect GetEffectByType(Client.Data.Codex.Bonus.Type type)
	{
		for (int i = this.appliedEffects.Count - 1; i >= 0; i--)
		{
			AttackableEffect attackableEffect = this.appliedEffects[i];
			if (attackableEffect.bonus.type == type)
			{
				return attackableEffect;
			}
		}
		return null;
	}

	/// <summary>
	/// Backwards because RemoveEffect removes from the list being walked.
	/// </summary>
	protected void RemoveEffectByType(Client.Data.Codex.Bonus.Type type)
	{
		for (int i = this.appliedEffects.Count - 1; i >= 0; i--)
		{
			AttackableEffect attackableEffect = this.appliedEffects[i];
			if (attackableEffect.bonus.type == type)
			{
				this.RemoveEffect(attackableEffect);
			}
		}
	}

	/// <summary>
	/// Undoes the effect's side effect through its hook before removing it from the list.
	/// </summary>
	protected void RemoveEffect(AttackableEffect effect)
	{
		switch (effect.bonus.type)
		{
		case Client.Data.Codex.Bonus.Type.AttackSpeed:
			this.ResetAttackSpeed();
			break;
		case Client.Data.Codex.Bonus.Type.Shield:
			this.ResetShield();
			break;
		case Client.Data.Codex.Bonus.Type.Poison:
			UnityEngine.Object.Destroy(this.poisonIndicator);
			break;
		case Client.Data.Codex.Bonus.Type.Slow:
			this.ResetRunSpeed();
			break;
		}
		this.appliedEffects.Remove(effect);
	}

	/// <summary>
	/// Calls every reset hook whether or not the matching effect is active, then empties the list
	/// without calling RemoveEffect.
	/// </summary>
	protected void RemoveAllEffects()
	{
		this.ResetShield();
		this.ResetRunSpeed();
		this.ResetAttackSpeed();
		this.isPoisoned = false;
		this.appliedEffects.Clear();
	}

	/// <summary>
	/// Only poison counts as an affliction here.
	/// </summary>
	protected void RemoveAfflictions()
	{
		this.RemoveEffectByType(Client.Data.Codex.Bonus.Type.Poison);
	}

	protected virtual void DoSlow(AttackableEffect effect)
	{
	}

	protected virtual void ApplyRunSpeed(AttackableEffect effect)
	{
	}

	protected virtual void ResetRunSpeed()
	{
	}

	protected virtual void ApplyAttackSpeed(AttackableEffect effect)
	{
	}

	protected virtual void ResetAttackSpeed()
	{
	}

	/// <summary>
	/// A shielded Health makes ApplyEffect refuse poison and slow; the visual is parented at the
	/// object's origin.
	/// </summary>
	protected virtual void ApplyShield(AttackableEffect effect)
	{
		this.health.SetShielded(true);
		this.shieldEffect = Spawner2.SpawnByName(ShieldEffect.GetEffectName(), Vector3.zero, Quaternion.identity);
		this.shieldEffect.transform.parent = base.transform;
		this.shieldEffect.transform.localRotation = Quaternion.identity;
		this.shieldEffect.transform.localPosition = Vector3.zero;
	}

	protected virtual void ResetShield()
	{
		this.health.SetShielded(false);
		Spawner2.Destroy2(this.shieldEffect);
	}

	/// <summary>
	/// Expiry is checked before the tick, so an effect past its end gets no final tick.
	/// </summary>
	protected virtual void Update()
	{
		for (int i = this.appliedEffects.Count - 1; i >= 0; i--)
		{
			AttackableEffect attackableEffect = this.appliedEffects[i];
			if (Time.time > attackableEffect.endMark)
			{
				this.RemoveEffect(attackableEffect);
			}
			else if (Time.time > attackableEffect.nextActionMark)
			{
				this.DoEffect(attackableEffect);
			}
		}
	}
}
