/*
 * Wall that picks both its living and dead textures by team faction, adding _Corrupted for
 * corrupted teams, and refreshes its model each time a level is applied.
 */
using UnityEngine;
using Client.Data.Codex;

public class LogWall : Attackable {
	public Material mainMaterial;
	public Material deadMaterial;
	
	public override void SetHexEntity(HexEntity hexEntity)
	{
		base.SetHexEntity (hexEntity);
		mainMaterial.SetTexture("_MainTex", Resources.Load("LogWall" + (team.faction == FactionType.CORRUPTED ? "_Corrupted" : string.Empty)) as Texture2D);
		deadMaterial.SetTexture("_MainTex", Resources.Load("LogWallDead" + (team.faction == FactionType.CORRUPTED ? "_Corrupted" : string.Empty)) as Texture2D);
	}
	
	protected override void ApplyLevel ()
	{
		base.ApplyLevel ();
		RefreshModel ();
	}
}
