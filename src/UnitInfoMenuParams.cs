/*
 * Window parameters that carry only a unit type.
 */
using System;
using UnityEngine;
using Client.Data.Codex;

public class UnitInfoMenuParams : Window2Params
{
	public UnitInfo.Type type;
}
