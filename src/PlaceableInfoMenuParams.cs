/*
 * Holds the parameters for opening PlaceableInfoMenu: its mode, the placeable's codex info, a
 * level, and whether to show the tutorial.
 */
using UnityEngine;
using Client.Data.Codex;
using Client;

public class PlaceableInfoMenuParams : Window2Params
{
	public PlaceableInfoMenu.Mode mode;
	public Client.Data.Codex.PlaceableInfo placeableInfo;
	public int level;
	public bool showTutorial;
}
