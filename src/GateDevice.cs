/*
 * Gives the gate device's body texture and crystal material to match its team's faction.
 */
using Client.Data.Codex;
using UnityEngine;

public class GateDevice : Attackable 
{
	public Material mainMaterial;
	public GameObject crystal;
	
	public override void SetHexEntity(HexEntity hexEntity) 
	{
		base.SetHexEntity(hexEntity);
		
		mainMaterial.SetTexture("_MainTex", Resources.Load("ElectricGateDevice" + (team.faction == FactionType.CORRUPTED ? "_Corrupted" : string.Empty)) as Texture2D);
		
		if (team.faction == FactionType.CORRUPTED) {
			// The crystal materials come from the GlobalAssetManager instance rather than from
			// fields on this component.
			crystal.renderer.sharedMaterial = GlobalAssetManager.GetInstance().corruptedCrystalMaterial;
		} else {
			crystal.renderer.sharedMaterial = GlobalAssetManager.GetInstance().crystalMaterial;
		}
	}
}
