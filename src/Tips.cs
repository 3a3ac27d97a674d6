/*
 * Builds a list of hint strings that suit the player's current state and returns one of them at
 * random. A logged-out player gets one combat hint. At the location with id 3 only the raiding
 * hint is offered. Anywhere else the two armory hints are always offered, and the market, recruit
 * and mage tower hints are added when the player's level and village allow them.
 */
using UnityEngine;
using System.Collections.Generic;
using Client;

public class Tips {
	
	public static string GetTip() {
		List<string> possibleTips = new List<string>();
		
		if(Client.ClientManager.client.isLoggedIn) {
			// The null check must come first, so that reading the id cannot fail when no location
			// is set.
			if(GameSceneSettings.locationInfo != null && GameSceneSettings.locationInfo.id == 3) {
				possibleTips.Add("Try raiding other gold mines to level up and craft better weapons and armour!");
			} else {
				// Offered only when the player's level has item slots and the loadout is still
				// empty.
				if(Client.ClientManager.client.userData.resources.xpStatus.currentLevel.itemSlots > 0 && GameSceneSettings.loadoutItems.Count == 0) {
					possibleTips.Add("Check out the Market for powerful battle items!");
				}
			
				if(Client.ClientManager.client.userData.resources.xpStatus.currentLevel.partySlots > 0) {
					possibleTips.Add("Recruit some troops to fight for you in battle.");
				}
				
				possibleTips.Add("Make sure you've got the best armor available from your Armory");
				possibleTips.Add("Check your sword is the best available from your Armory");
			
				if(Client.ClientManager.client.userData.village.GetMageTower() != null) {
					possibleTips.Add("Enchant your weapons and armor with special powers at your Mage Tower");
				}
			}
		} else {
			possibleTips.Add("Try and destroy enemy defences as quickly as possible.");
		}
		
		if(possibleTips.Count == 0) {
			possibleTips.Add("Keep fighting for our cause! The Corruption is never far away...");
		}
		
		// The integer form of Random.Range excludes its upper bound, so with 4 hints the index is
		// 0 to 3.
		return possibleTips[Random.Range(0, possibleTips.Count)];
	}
}
