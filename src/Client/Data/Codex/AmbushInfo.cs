/*
 * Marks ambush placeables, adding no fields or behaviour to PlaceableInfo.
 */
using UnityEngine;

namespace Client.Data.Codex
{
	public class AmbushInfo : PlaceableInfo
	{
	}
}
