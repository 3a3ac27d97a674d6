/*
 * Pairs a codex attack-rank level with its id and the previous level's amount.
 */
using UnityEngine;

using Codex = Client.Data.Codex;

public class AttackRankLevelInst
{
	public Codex.AttackRankLevel	level;
	public int						previousLevelAmount;
	public int						levelId;
}
