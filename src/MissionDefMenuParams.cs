/*
 * Window parameters that carry one MissionDef to the window opened with them.
 */
using UnityEngine;

using Client.Data;
using Client.Data.Codex;

public class MissionDefMenuParams : Window2Params {
	public MissionDef mission;
}
