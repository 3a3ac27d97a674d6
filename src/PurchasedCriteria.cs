/*
 * Met when hasPurchased matches whether at least one purchase is recorded, so false selects
 * players with none.
 */
using UnityEngine;

public class PurchasedCriteria : IJSONEntity, ICriteria {
	public bool hasPurchased = false;
	
	public void Call () {
		
	}
	
	public bool IsMet () {
		return hasPurchased == ( PlayerPrefs.GetInt( "GB_PurchaseCount", 0 ) >= 1 );
	}
	
	public void PopulateFromJSON( JSONWrapper json ) {
		json.Get( "hasPurchased", ref hasPurchased );
	}
}
