/*
 * Init loads the troop_names text resource, splits it into non-empty lines and must run first;
 * GenerateName then returns one of those lines at random.
 */
using System;
using Client;
using UnityEngine;

public class TroopNameGenerator {
	private static string[] troopNames;
	
	public static void Init() {
		TextAsset names = Resources.Load("Data/troop_names") as TextAsset;
		troopNames = names.text.Split(new string[] {"\n", "\r\n"}, StringSplitOptions.RemoveEmptyEntries);
	}
	
	public static string GenerateName() {
		// The int form of Range excludes its maximum, so with 3 names the index is 0, 1 or 2.
		return troopNames[UnityEngine.Random.Range(0, troopNames.Length)];
	}
}
