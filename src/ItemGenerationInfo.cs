/*
 * Groups a list of DropItems with a delay and a location Transform.
 */
using UnityEngine;
using System.Collections.Generic;
using Client;

public class ItemGenerationInfo
{
	//FOR ITEM GENERATION
	public List<DropItem> items;
	public float delay;
	public Transform location;
}
