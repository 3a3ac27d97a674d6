/*
 * Gold vault building with no fields of its own. It adds only its "__type" tag to the base
 * building's JSON.
 */
using UnityEngine;
using Client.Data;

namespace Client.Data {
	public class GoldVaultDef : VillageBuildingDef {
		
		public GoldVaultDef () {
		}

		public override void PopulateFromJSON(JSONWrapper json)
		{
			base.PopulateFromJSON(json);
		}

		protected override void CreateJSON()
		{
			base.CreateJSON();
			baseJson.Put("__type", "Freezer\\data\\village\\GoldVaultDef");
		}

	}
}
