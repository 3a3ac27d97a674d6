/*
 * Fills a report row for a raid on the player's village, showing the outcome, the percent of
 * defending troops killed, the time since the raid, the loot lost and the attacker's rank. Three
 * input elements share one handler, which tells them apart by the element passed in: the revenge
 * button opens the attacker's profile and the report button opens a troop summary.
 */
using UnityEngine;
using Client;
using Client.Data;
using Client.Data.Codex;

public class CampRaidReportLootedMenuItem : MonoBehaviour {

	public GameObject attackRankPrefab;
	public Transform rankHolder;
	public InputElement inputElement;
	public InputElement revengeButton;
	public InputElement reportButton;
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh perLabel;
	public tk2dTextMesh timeLabel;
	public GameObject trophyIcon;
	public tk2dTextMesh trophyLabel;
	public GameObject goldIcon;
	public tk2dTextMesh goldLabel;
	public CampRaidReport campRaidReport;
	public bool isEnabled = true;

	private void OnEnable() {
		inputElement.inputAction += HandleinputAction;	

		revengeButton.inputAction += HandleinputAction;	
		reportButton.inputAction += HandleinputAction;	
	}

	private void OnDisable() {
		inputElement.inputAction -= HandleinputAction;	

		revengeButton.inputAction -= HandleinputAction;	
		reportButton.inputAction -= HandleinputAction;	
	}

	public void SetEnabled(bool isEnabled) {
		this.isEnabled = isEnabled;
	}

	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input) {
		if(!isEnabled) {
			return;
		}

		if(action == InputElement.InputAction.TRIGGERED) {
			if(input.IsConsideredClick()) {
				// A click on the row element itself does nothing.
				if(element == inputElement) {
				}
				else if(element == revengeButton) {
					WindowManager2.GetInstance().OpenUserProfile(campRaidReport.attacker);
				}
				else if(element == reportButton) {
					OpenReportWindow();
				}
			}
		}
	}

	private void OpenReportWindow() {
		WindowManager2.GetInstance().OpenWindowOverlay<CampRaidReportTroopSummaryMenu>(new CampRaidReportTroopSummaryMenuParams
		{
		  	report = campRaidReport
		});
	}

	public void Init(CampRaidReport campRaidReport)
	{
		this.campRaidReport = campRaidReport;
		Refresh();
	}

	public void Refresh()
	{
		titleLabel.text = (campRaidReport.attacker + (campRaidReport.wasRaided ? " raided your village!" : " failed to raid your village!")).ToUpper();
		titleLabel.Commit();

		perLabel.text = campRaidReport.GetDefendingTroopsPercentKilled() + "%";
		perLabel.Commit();

		timeLabel.text = Mathf.RoundToInt(-ClientManager.client.SecondsUntil(campRaidReport.date)).FormatTimeLeft() + " AGO";
		timeLabel.Commit();

		// A successful raid shows the trophies with a minus sign, and the gold with a minus sign
		// only when goldLoot is above zero. Otherwise the gold label and icon are hidden.
		if(campRaidReport.wasRaided) {
			if(campRaidReport.goldLoot > 0)
			{
				goldLabel.text = "-" + campRaidReport.goldLoot.ToString();
				goldLabel.Commit();				
			}
			else
			{
				goldLabel.gameObject.SetActive(false);
				goldIcon.gameObject.SetActive(false);
			}

			trophyLabel.text = "-" + campRaidReport.trophies.ToString();
		}
		else {
			// A failed raid shows the trophy count unsigned and always hides the gold.
			trophyLabel.text = campRaidReport.trophies.ToString();

			goldLabel.gameObject.SetActive(false);
			goldIcon.gameObject.SetActive(false);
		}
		trophyLabel.Commit();

		GameObject go = Instantiate(attackRankPrefab, attackRankPrefab.transform.position, Quaternion.identity) as GameObject;
		var iconScript = go.GetComponent<AttackRank2Icon>();
		iconScript.gameObject.transform.parent = rankHolder;
		iconScript.gameObject.transform.localPosition = Vector3.zero;
		iconScript.gameObject.transform.localRotation = Quaternion.identity;
		iconScript.gameObject.transform.localScale = Vector3.one;
		// A level above 50 is overwritten with 1 on the report itself before the icon is built.
		// For example, a level of 57 shows as rank 1.
		if(campRaidReport.attackerLevel > 50)
		{
			campRaidReport.attackerLevel = 1;
		}
		iconScript.Init(AttackRank2Icon.Type.SHORT, campRaidReport.attackerLevel, 48f);
	}
}
