/*
 * Manages a gate made of connection effects and its collider. When all connections are activated,
 * the collider turns on. Each call to DeactivateConnection shuts down one active connection, and
 * the gate turns off when none remain.
 */
using System.Collections.Generic;
using Client.Data.Codex;
using UnityEngine;

public class ElectricGate : MonoBehaviour
{
	public Material mainMaterial;
	public List<ElectricGateConnection> connections = new List<ElectricGateConnection>();
	
	public void ActivateAll(FactionType faction)
	{
		// Each connection takes the faction's material before it is activated.
		connections.ForEach(obj => { obj.SetToFaction(faction); obj.Activate(); });
		connections.ForEach(obj => { obj.Activate(); });

		collider.enabled = true;
	}
	
	public void DeactivateConnection()
	{
		// Only the first active connection in list order is shut down. A gate with three active
		// connections needs three calls to turn off.
		foreach (ElectricGateConnection connection in connections)
		{
			if (connection.isActive) {
				connection.Deactivate();
				break;
			}
		}
		
		List<ElectricGateConnection> activeConnections = connections.FindAll(obj => obj.isActive);
		// If the list is empty, or the last connection has just been shut down, the whole gate
		// turns off, including its collider.
		if (activeConnections.Count == 0) {
			this.DeactivateAll();
		}
	}
	
	public void DeactivateAll()
	{
		connections.ForEach(obj => obj.Deactivate());
		collider.enabled = false;
	}
	
	public void Repair()
	{
		// Repair sets the normal texture and reactivates every connection with the NORMAL faction.
		mainMaterial.SetTexture("_MainTex", Resources.Load("ElectricGateDevice") as Texture2D);
		ActivateAll(FactionType.NORMAL);
	}
}
