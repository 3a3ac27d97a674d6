/*
 * A tab tagged with the training camp view it opens: info, troops or shield.
 */
using UnityEngine;
using Client;
using System;

public class VillageTrainingCampTabItem : TabItem {
	
	public enum Type {
		INFO,
		TROOPS,
		SHIELD
	}
	
	public Type type;
}
