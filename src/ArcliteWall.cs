/*
 * Wall that sets its main texture by team faction when bound to a hex entity, using the
 * BluestoneWall art or its _Corrupted variant, and rebuilds its model whenever its level is
 * applied.
 */
using UnityEngine;
using Client.Data.Codex;

public class ArcliteWall : Attackable {
	public Material mainMaterial;

	public override void SetHexEntity(HexEntity hexEntity)
	{
		base.SetHexEntity(hexEntity);
		mainMaterial.SetTexture("_MainTex", Resources.Load("BluestoneWall" + (team.faction == FactionType.CORRUPTED ? "_Corrupted" : string.Empty)) as Texture2D);
	}

	protected override void ApplyLevel ()
	{
		base.ApplyLevel ();
		RefreshModel ();
	}
}
