/*
 * A count of one unit kind, saved and restored as the unit plus an amount.
 */
using UnityEngine;

namespace Client.Data {
	public class UnitCollectionDef : IJSONEncodable, IJSONEntity {
		
		public int amount;
		public UnitDef unitDef = new UnitDef();
	
		public UnitCollectionDef ()
		{
			
		}

		public virtual void PopulateFromJSON (JSONWrapper json)
		{
			json.Get<UnitDef>("unitDef", ref this.unitDef);
			json.Get("amount", ref this.amount);
		}

		public virtual string ConvertToJSON ()
		{
			JSONWrapper json = new JSONWrapper();
			json.Put("unitDef", this.unitDef);
			json.Put("amount", this.amount);
			return json.ConvertToJSON();
		}

		/// <summary>
		/// Copies the amount, but the new group shares the same UnitDef object.
		/// </summary>
		public UnitCollectionDef Clone()
		{
			return new UnitCollectionDef(){
				unitDef = this.unitDef,
				amount = this.amount,
			};
		}
	}
}
