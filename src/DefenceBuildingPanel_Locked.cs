/*
 * Shows a locked defence type, marked locked before the base setup runs, with a label built from
 * its first level's first requirement in upper case.
 */
using UnityEngine;
using System;
using Client;
using Client.Data;
using Client.Data.Codex;

public class DefenceBuildingPanel_Locked : DefenceBuildingPanel
{
	public tk2dTextMesh reqLabel;
	
	public override void SetPlaceableInfo (PlaceableInfo placeableInfo)
	{
		isLocked = true;
		
		base.SetPlaceableInfo (placeableInfo);

		reqLabel.text = "UNLOCK WITH " + placeableInfo.levels[0].requirements[0].GetText().ToUpper();
		reqLabel.Commit();
	}
}
