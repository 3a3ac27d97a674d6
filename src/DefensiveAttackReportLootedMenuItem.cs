/*
 * One row of a report for an attack on the player's defence, with buttons to view the attacker,
 * take revenge, collect loot and view the report. Init stores the report and whether the attacker
 * is a repeat one. Refresh then sets button visibility, labels, the trophy change, the attacker's
 * units and items, and a rank icon. Revenge fetches the attacker's defence for the report's region
 * and opens it in revenge mode; the collect window gets Refresh as its closeFunc.
 * SetEnabled(false) makes every click do nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class DefensiveAttackReportLootedMenuItem : MonoBehaviour 
{
	public GameObject attackRankPrefab;
	public Transform rankHolder;
	public InputElement inputElement;
	public InputElement revengeButton;
	public InputElement collectButton;
	public InputElement reportButton;
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh perLabel;
	public tk2dTextMesh timeLabel;
	public GameObject trophyIcon;
	public tk2dTextMesh trophyLabel;
	
	public AttackReport attackReport;
	/// <summary>
	/// Set by Init; a repeat attacker gets no revenge button.
	/// </summary>
	private bool isRepeatAttacker;
	public ItemSlotsHorizontal attackerSlots;
	public ItemSlotsHorizontal rewardItemSlots;
	public bool isEnabled = true;

	void OnEnable()
	{
		inputElement.inputAction += HandleinputAction;
		revengeButton.inputAction += HandleinputAction;
		collectButton.inputAction += HandleinputAction;
		reportButton.inputAction += HandleinputAction;
	}
	
	void OnDisable()
	{
		inputElement.inputAction -= HandleinputAction;
		revengeButton.inputAction -= HandleinputAction;
		collectButton.inputAction -= HandleinputAction;
		reportButton.inputAction -= HandleinputAction;
	}

	public void SetEnabled(bool isEnabled)
	{
		this.isEnabled = isEnabled;
	}

	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if(!isEnabled)
			return;

		// All four elements share this one handler, which acts only on a click release and
		// branches on which element was pressed.
		if(action == InputElement.InputAction.RELEASE && input.IsConsideredClick())
		{
			if(element == inputElement)
			{
				WindowManager2.GetInstance().OpenWindowOverlay<UserProfileMenu>(new UserProfileMenuParams()
				{
					source = UserProfileMenu.Source.REPORT,
					userProfile = new UserProfile() { alliance = attackReport.attackerAlliance, username = attackReport.attackerResult.userId, userLevel = attackReport.attackerLevel, heroInstanceDef = attackReport.heroInstanceDef }
				});
			}
			else if(element == revengeButton)
			{
				LoadDefence();
			}
			else if(element == collectButton)
			{
				OpenCollectWindow();
			}
			else if(element == reportButton)
			{
				OpenReportWindow();
			}
		}
	}
	
	private void LoadDefence()
	{
		List<FreezerRequest> list = new List<FreezerRequest>();
		list.Add(new FetchDefenceRequest(attackReport.attacker, attackReport.region));
        WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams()
		{
			message = "Loading",
			requests = list,
			resolveFunc = HandleFetchComplete,
		});
	}
	
	/// <summary>
	/// On success, the reply's "defence" field fills a fresh UserDefenceDef, which opens with the
	/// attacker and alliance as a revenge view; otherwise the reply message shows in an alert.
	/// </summary>
	private void HandleFetchComplete(JSONWrapper json, bool success, string message)
	{
		if(success)
		{
			UserDefenceDef userDefenceDef = new UserDefenceDef();
			json.Get<UserDefenceDef>("defence", ref userDefenceDef);

			WindowManager2.GetInstance().OpenWindowOverlay<MapUserDefenceInfoMenu>(new MapUserDefenceInfoMenuParams()
			{
				defence = userDefenceDef,
				user = attackReport.attacker,
				revengeAttackReport = attackReport,
				alliance = attackReport.attackerAlliance,
				isRevenge = true
			});
		}
		else
		{
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
			{ 
				title = "OOPS", 
				message = message, 
				but1Text = "OK", 
			});
		}
	}
	
	private void OpenCollectWindow()
	{
		WindowManager2.GetInstance().OpenWindowOverlay<DefensiveAttackReportsCollectMenu>(new DefensiveAttackReportsCollectMenuParams()
		{
			attackReport = attackReport,
			closeFunc = Refresh
		});
	}
	
	private void OpenReportWindow()
	{
		WindowManager2.GetInstance().OpenWindowOverlay<DefensiveAttackReportsDestroyedMenu>(new DefensiveAttackReportsDestroyedMenuParams() { attackReport = attackReport });
	}
	
	public void Init(AttackReport attackReport, bool isRepeatAttacker)
	{
		this.attackReport = attackReport;
		this.isRepeatAttacker = isRepeatAttacker;

		Refresh();
	}

	public void Refresh()
	{
		// Revenge shows only for a looted report that has not yet been successfully revenged and
		// is not from a repeat attacker. Collect shows only while loot is uncollected and the
		// defender's result holds items.
		revengeButton.gameObject.SetActive(attackReport.wasLooted && !attackReport.hasSuccessfullyRevenged && !isRepeatAttacker);
		collectButton.gameObject.SetActive(!attackReport.hasCollectedLoot && attackReport.defenderResult.items.Count > 0);
		
		titleLabel.text = (attackReport.attackerResult.userId + (attackReport.wasLooted ? " looted your mine!" : " was defeated!")).ToUpper();
		titleLabel.Commit();
		
		// The percentage is printed as the report holds it, so 75 shows "75%".
		perLabel.text = attackReport.percentageDestroyed + "%";
		perLabel.Commit();
		
		timeLabel.text = Mathf.RoundToInt(-ClientManager.client.SecondsUntil(attackReport.date)).FormatTimeLeft() + " AGO";
		timeLabel.Commit();
		
		// A zero trophy change hides both the number and its icon.
		if(attackReport.defenderResult.trophyChange != 0)
		{
			trophyLabel.text = attackReport.defenderResult.trophyChange.ToString();
			trophyLabel.Commit();
		}
		else
		{
			trophyLabel.gameObject.SetActive(false);
			trophyIcon.gameObject.SetActive(false);
		}

		// Add attacker's units plus items used
		List<ItemDef> items = new List<ItemDef>();
		// Units are merged by item id: three units of one type become one entry with amount 3,
		// whose damage field holds the display level of the first of them.
		foreach(UnitDef unitDef in attackReport.unitsUsed)
		{
			int unitItemId = UnitInfo.GetItemIdByType(unitDef.type);
			ItemDef itemDef = items.Find(delegate(ItemDef obj) {
				return obj.itemId == unitItemId;
			});
			if(itemDef == null)
			{
				items.Add(new ItemDef() { itemId = unitItemId, amount = 1, damage = unitDef.displayLevel });
			}
			else
			{
				itemDef.amount++;
			}
		}
		// Items used are appended as they are, without merging into the unit entries.
		items.AddRange(attackReport.itemsUsed);

		attackerSlots.Init(items, ItemDefMenu.Mode.INFO);
		
		// Each Refresh call instantiates a new rank icon under rankHolder and resets its local
		// position, rotation and scale.
		AttackRank2Icon attackRank2Icon = (GameObject.Instantiate(attackRankPrefab, attackRankPrefab.transform.position, Quaternion.identity) as GameObject).GetComponent<AttackRank2Icon>();
		attackRank2Icon.gameObject.transform.parent = rankHolder;
		attackRank2Icon.gameObject.transform.localPosition = Vector3.zero;
		attackRank2Icon.gameObject.transform.localRotation = Quaternion.identity;
		attackRank2Icon.gameObject.transform.localScale = Vector3.one;
		// An attacker level above 50 is replaced by 1 on the report object itself, so later reads
		// of attackerLevel also see 1.
		if(attackReport.attackerLevel > 50)
			attackReport.attackerLevel = 1;
        attackRank2Icon.Init(AttackRank2Icon.Type.SHORT, attackReport.attackerLevel);
	}
}
