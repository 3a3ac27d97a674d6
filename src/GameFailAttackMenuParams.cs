/*
 * Holds a failed attack's completion percentage, report, user id and region for the window that
 * shows the result.
 */
using UnityEngine;
using Client;
using Client.Data.Codex;

public class GameFailAttackMenuParams : Window2Params {
	public int percentComplete;
	public AttackReport attackReport;
	public string userId;
	public string region;
}
