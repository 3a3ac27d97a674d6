/*
 * Counts calls per name in PlayerPrefs and is met once the count reaches requiredCount. For
 * example, with the default of 3, which "count" in JSON can set, it is met after the third Call.
 */
using UnityEngine;

public class ImpressionCriteria : IJSONEntity , ICriteria {
	public string name;
	public int requiredCount = 3;
	
	private int currentCount {
		get {
			return PlayerPrefs.GetInt( "AlertImpression_" + name, 0 );
		}
	}
	
	public void Call() {
		PlayerPrefs.SetInt( "AlertImpression_" + name, currentCount + 1 );
	}
	
	public bool IsMet () {
		return currentCount >= requiredCount;
	}
	
	public void PopulateFromJSON( JSONWrapper json ) {
		json.Get( "count", ref requiredCount );
	}
}
