/*
 * Drives the camp raid header. It shows both players' usernames, a dead-versus-total troop count
 * for each side, and up to six party icons per team, and it turns a press of the retreat button
 * into a retreat request. The count labels refresh only when a team raises onUpdated, so they
 * start updating only after Init has run. The slot methods pick the attacking or defending icon
 * list by TeamType and index into it by slot.
 */
using UnityEngine;
using System.Collections.Generic;
using Client.Data;

public class CampRaidUI : MonoBehaviour
{
	public InputElement retreatButton;
	public List<GameUnitPartyIcon> unitIconsAtt;
	public List<GameUnitPartyIcon> unitIconsDef;
	public tk2dTextMesh attackingUsernameLabel;
	public tk2dTextMesh defendingUsernameLabel;
	public tk2dTextMesh attackingInfoLabel;
	public tk2dTextMesh defendingInfoLabel;

	private CampRaidTeamInstance attackingTeam;
	private CampRaidTeamInstance defendingTeam;

	void Awake() {
	}

	void Start()
	{
	}
	
	/// <summary>
	/// The handler is attached here and removed in OnDisable, so it stays attached only while the
	/// UI is shown. This also moves the global sound manager to this UI's position.
	/// </summary>
	void OnEnable() {
		retreatButton.inputAction += HandleinputAction;
		GlobalSoundManager.instance.transform.position = transform.position;
	}
	
	void OnDisable() {
		retreatButton.inputAction -= HandleinputAction;
	}
	
	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		// Any press that reaches this handler cancels all pending game inputs, but only a press on
		// the retreat button leads to a retreat.
		if (action == InputElement.InputAction.DOWN) {
			GlobalCameraInputHandler.CancelAllGameInputs();

			if (element == retreatButton) {
				Retreat();
			}
		}
	}

	private void Retreat() {
		GameSceneManager.instance.RetreatFromCampRaid();
	}

	public void Init(CampRaidTeamInstance attackingTeam, CampRaidTeamInstance defendingTeam) {
		this.attackingTeam = attackingTeam;
		this.defendingTeam = defendingTeam;

		attackingTeam.onUpdated += AttackingTeam_onUpdated;

		attackingUsernameLabel.text = attackingTeam.username;
		attackingUsernameLabel.Commit();

		defendingTeam.onUpdated += DefendingTeam_onUpdated;

		defendingUsernameLabel.text = defendingTeam.username;
		defendingUsernameLabel.Commit();
	}

	void AttackingTeam_onUpdated ()
	{
		// The lists are read when the event fires, so with 2 of 5 troops defeated the label
		// becomes "DEAD: 2/5".
		attackingInfoLabel.text = "DEAD: " + attackingTeam.defeatedTroops.Count + "/" + attackingTeam.allTroops.Count;
		attackingInfoLabel.Commit();
	}

	void DefendingTeam_onUpdated ()
	{
		defendingInfoLabel.text = "DEAD: " + defendingTeam.defeatedTroops.Count + "/" + defendingTeam.allTroops.Count;
		defendingInfoLabel.Commit();
	}

	public void InitSlots(TeamType teamType, int len) {
		// Hides the unused slots from index len through 5, so a team of 4 hides icons 4 and 5, and
		// a len of 6 or more hides nothing. A TeamType other than the two handled changes nothing.
		for (int i = len; i < 6; i++) {
			switch (teamType) {
			case TeamType.ATTACK:
				unitIconsAtt[i].gameObject.SetActive(false);
				break;
			case TeamType.DEFENCE:
				unitIconsDef[i].gameObject.SetActive(false);
				break;
			}
		}
	}
		
	public void SetTroop(TeamType teamType, int slotId, UnitIndDef troop, Character unit) {
		switch (teamType) {
		case TeamType.ATTACK:
			unitIconsAtt[slotId].SetTroop(troop);
			unitIconsAtt[slotId].SetUnit(unit);
			break;
		case TeamType.DEFENCE:
			unitIconsDef[slotId].SetTroop(troop);
			unitIconsDef[slotId].SetUnit(unit);
			break;
		}
	}

	public void SetNewTroop(TeamType teamType, int slotId, UnitIndDef troop, Character unit) {
		switch (teamType) {
		case TeamType.ATTACK:
			unitIconsAtt[slotId].SetNewTroopAndUnit(troop, unit);
			break;
		case TeamType.DEFENCE:
			unitIconsDef[slotId].SetNewTroopAndUnit(troop, unit);
			break;
		}
	}

	public void FadeOutTroop(TeamType teamType, int slotId) {
		switch (teamType) {
		case TeamType.ATTACK:
			unitIconsAtt[slotId].FadeOut();
			break;
		case TeamType.DEFENCE:
			unitIconsDef[slotId].FadeOut();
			break;
		}
	}
}
