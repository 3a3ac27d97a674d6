/*
 * Window parameters: a defence and a callback taking terrain sections and a flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Client.Data;
using Client.Data.Codex;

public class LocationEditMenuParams : Window2Params
{
	public DefenceDef defence;
	public Action<List<TerrainSectionDef>, bool> doFunc;
}
