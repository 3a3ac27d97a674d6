/*
 * Reads a single boolean, valid, from the JSON key "v".
 */
using UnityEngine;

public class PurchaseState : IJSONEntity
{
	public bool valid;
	
	public void PopulateFromJSON(JSONWrapper json)
	{
		json.Get("v", out valid);
	}
}
