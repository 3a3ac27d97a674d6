/*
 * Holds the expedition info a start menu is opened with.
 */
using UnityEngine;
using Client.Data;
using Client.Data.Codex;

public class ExpeditionStartMenuParams : Window2Params
{
	public ExpeditionInfo expeditionInfo;
}
