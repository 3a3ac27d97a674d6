/*
 * One row for an attack that ended in the attacker's defeat or a looted mine. Init stores the
 * report and calls Refresh, which writes the title and time labels and adds a rank icon for the
 * attacker's level. UpdateInfo rewrites the title with a defeat count. Clicking the row opens the
 * attacker's profile unless SetEnabled(false) was called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class DefensiveAttackReportDefeatedMenuItem : MonoBehaviour 
{
	public GameObject attackRankPrefab;
	public Transform rankHolder;
	public InputElement inputElement;
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh timeLabel;
	
	public AttackReport attackReport;
	public bool isEnabled = true;
	
	void OnEnable()
	{
		inputElement.inputAction += HandleinputAction;
	}
	
	void OnDisable()
	{
		inputElement.inputAction -= HandleinputAction;
	}

	public void SetEnabled(bool isEnabled)
	{
		this.isEnabled = isEnabled;
	}

	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if(!isEnabled)
			return;

		// Only a click release on the row itself opens the profile, which is built from the
		// attacker's id, level and hero.
		if(action == InputElement.InputAction.RELEASE && input.IsConsideredClick() && element == inputElement)
		{
			WindowManager2.GetInstance().OpenWindowOverlay<UserProfileMenu>(new UserProfileMenuParams()
			{
				userProfile = new UserProfile() { username = attackReport.attackerResult.userId, userLevel = attackReport.attackerLevel, heroInstanceDef = attackReport.heroInstanceDef }
			});
		}
	}
	
	private void LoadDefence()
	{
		List<FreezerRequest> list = new List<FreezerRequest>();
		list.Add(new FetchDefenceRequest(attackReport.attacker, "a"));
        // HandleFetchComplete is handed to the overlay as its resolve function for the fetch
        // request.
        WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams()
		{
			message = "Loading",
			requests = list,
			resolveFunc = HandleFetchComplete,
		});
	}
	
	private void HandleFetchComplete(JSONWrapper json, bool success, string message)
	{
		if(success)
		{
			UserDefenceDef userDefenceDef = new UserDefenceDef();
			// On success, the reply's "defence" field fills a fresh UserDefenceDef that opens as a
			// revenge view; on failure, the reply message shows in an alert.
			json.Get<UserDefenceDef>("defence", ref userDefenceDef);

            WindowManager2.GetInstance().OpenWindowOverlay<MapUserDefenceInfoMenu>(new MapUserDefenceInfoMenuParams()
			{
				defence = userDefenceDef,
				user = attackReport.attacker,
				revengeAttackReport = attackReport,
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
		// Refresh is passed as the collect window's closeFunc so that window can redraw this row.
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
	
	public void Init(AttackReport attackReport)
	{
		this.attackReport = attackReport;
		
		Refresh();
	}
	
	public void Refresh()
	{
		titleLabel.text = (attackReport.attackerResult.userId + (attackReport.wasLooted ? " looted your mine!" : " was defeated!")).ToUpper();
		titleLabel.Commit();
		
		// SecondsUntil a past date is negative, so it is negated: an attack 3600 seconds ago
		// formats 3600 followed by " AGO".
		timeLabel.text = Mathf.RoundToInt(-ClientManager.client.SecondsUntil(attackReport.date)).FormatTimeLeft() + " AGO";
		timeLabel.Commit();
		
		// Each call makes a new rank icon from the prefab, parents it under rankHolder and resets
		// its local position, rotation and scale.
		AttackRank2Icon attackRank2Icon = (GameObject.Instantiate(attackRankPrefab, attackRankPrefab.transform.position, Quaternion.identity) as GameObject).GetComponent<AttackRank2Icon>();
		attackRank2Icon.gameObject.transform.parent = rankHolder;
		attackRank2Icon.gameObject.transform.localPosition = Vector3.zero;
		attackRank2Icon.gameObject.transform.localRotation = Quaternion.identity;
		attackRank2Icon.gameObject.transform.localScale = Vector3.one;
        attackRank2Icon.Init(AttackRank2Icon.Type.SHORT, attackReport.attackerLevel, 48f);
	}
	
	public void UpdateInfo(int ratingChange, int curDefeatCount)
	{
		// Only the defeated wording changes: a count of 3 gives "<ID> WAS DEFEATED 3 TIMES!",
		// while looted reports keep the looted title.
		titleLabel.text = (attackReport.attackerResult.userId + (attackReport.wasLooted ? " looted your mine!" : " was defeated " + curDefeatCount + " times!")).ToUpper();
		titleLabel.Commit();
	}
}
