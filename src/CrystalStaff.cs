/*
 * A staff whose Init sets the crystal material and particle colour from the team's faction, and
 * whose Update spins the crystal about its own up axis.
 */
using UnityEngine;

public class CrystalStaff : Staff
{
	public GameObject crystal;
	public ParticleSystem crystalEffect;

	public override void Init(Team team)
	{
		base.Init(team);

		// Factions other than NORMAL and CORRUPTED leave the crystal's material and particle
		// colour as they were.
		switch (team.faction)
		{
			case FactionType.NORMAL:
				crystal.renderer.sharedMaterial = GlobalAssetManager.GetInstance().crystalMaterial;
				crystalEffect.startColor = GameColours.CRYSTAL_EFFECT;
				break;
			case FactionType.CORRUPTED:
				crystal.renderer.sharedMaterial = GlobalAssetManager.GetInstance().corruptedCrystalMaterial;
				crystalEffect.startColor = GameColours.CRYSTAL_CORRUPTED_EFFECT;
				break;
		}
	}
	
	/// <summary>
	/// The turn is a fixed 2 degrees per frame with no time scaling, so at 60 frames per second the
	/// crystal turns 120 degrees a second.
	/// </summary>
	private void Update () 
	{
		crystal.transform.Rotate(Vector3.up, 2, Space.Self);
	}
}
