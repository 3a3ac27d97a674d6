/*
 * Window parameters describing a user's map defence: names default to empty strings, defence to
 * null, and revenge to off.
 */
using UnityEngine;
using Client;
using Client.Data;
using Client.Data.Codex;

public class MapUserDefenceInfoMenuParams : Window2Params {
	public string user = string.Empty;
	public string alliance = string.Empty;
	public UserDefenceDef defence = null;
	public MineStats2 mineStats;
	public AttackReport revengeAttackReport;
	public bool isRevenge = false;
}
