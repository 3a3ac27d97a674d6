/*
 * Menagerie building that saves and restores a queue of menagerie entries and adds its "__type"
 * tag.
 */
using UnityEngine;
using System.Collections.Generic;
using Client.Data;

namespace Client.Data {
	public class MenagerieDef : VillageBuildingDef {
		
		public List<MenagerieQueueItemDef> queue = new List<MenagerieQueueItemDef>();
		public MenagerieDef () {
		}

		public override void PopulateFromJSON(JSONWrapper json)
		{
			base.PopulateFromJSON(json);
			// Entries are read as the base MenagerieQueueItemDef, with no type table to pick
			// subclasses.
			json.Get<MenagerieQueueItemDef>("queue", ref this.queue);
		}

		protected override void CreateJSON()
		{
			base.CreateJSON();
			baseJson.Put("__type", "Freezer\\data\\village\\MenagerieDef");
			baseJson.Put("queue", this.queue);
		}

	}
}
