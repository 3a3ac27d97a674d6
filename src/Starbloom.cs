/*
 * After the level is applied, makes this object the live mesh of its DestructibleObject.
 */
using Client.Data.Codex;
using UnityEngine;

public class Starbloom : Attackable 
{	
	protected override void ApplyLevel()
	{
		base.ApplyLevel();
		
		this.GetComponent<DestructibleObject>().liveMesh = this.gameObject;
	}
}
