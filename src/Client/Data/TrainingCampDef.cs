/*
 * Training camp building that holds individual troops up to its level's capacity. It also saves
 * and restores occupant and absent-troop groups. Held troops are kept unique by id on add, removed
 * by id, and reported through OnUpdated after each add or remove. The capacity check also counts
 * the units the barracks is still recruiting, so a camp can be treated as full before those
 * recruits arrive.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Client.Data.Codex;

namespace Client.Data {
	public class TrainingCampDef : VillageBuildingDef {
		
		public List<UnitCollectionDef> occupants = new List<UnitCollectionDef>();
		public List<UnitCollectionDef> absentTroops = new List<UnitCollectionDef>();
		/// <summary>
		/// Private; other code reaches it only through the add, remove and query methods and
		/// serialization.
		/// </summary>
		List<UnitIndDef> heldIndTroops = new List<UnitIndDef>();
		
		
		public TrainingCampDef () {
		}

		public override void PopulateFromJSON(JSONWrapper json)
		{
			base.PopulateFromJSON(json);
			// Each list is emptied before loading so that entries from an earlier load do not
			// remain.
			this.occupants.Clear();
			json.Get<UnitCollectionDef>("occupants", ref this.occupants);

			this.absentTroops.Clear();
			json.Get<UnitCollectionDef>("absentTroops", ref this.absentTroops);
			this.heldIndTroops.Clear();
			json.Get<UnitIndDef>("heldIndTroops", ref this.heldIndTroops);
		}

		protected override void CreateJSON()
		{
			base.CreateJSON();
			baseJson.Put("__type", "Freezer\\data\\village\\TrainingCampDef");
			baseJson.Put("occupants", this.occupants);
			baseJson.Put("absentTroops", this.absentTroops);
			baseJson.Put("heldIndTroops", this.heldIndTroops);
		}


		public void AddTroop(UnitIndDef unit)
		{
			// A unit whose id is already held is not added again, but OnUpdated is still called.
			if(this.heldIndTroops.Exists(delegate(UnitIndDef obj) {
				return obj.id == unit.id;
			})== false)
			{
				this.heldIndTroops.Add(unit);
			}
			this.OnUpdated();
		}
		public void RemoveTroop(UnitIndDef unit)
		{
			if(unit==null)
			{
				return;
			}
			// Removes every held troop with the same id. A null unit returns without calling
			// OnUpdated.
			this.heldIndTroops.RemoveAll(delegate(UnitIndDef obj) {
				return obj.id == unit.id;
			});
			this.OnUpdated();
		}

		public void RemoveTroopById(int id)
		{
			this.heldIndTroops.RemoveAll(delegate(UnitIndDef obj) {
				return obj.id == id;
			});
			this.OnUpdated();
		}
		
		public void RemoveTroops( List<UnitIndDef> troops)
		{
			// Iterates backwards so that RemoveAt does not shift indices that are still to be
			// visited. A troop is removed when any entry in the given list has its id.
			for(int i = this.heldIndTroops.Count-1; i>=0; i--)
			{
				bool isTarget = false;
				foreach (UnitIndDef unit in troops) {
					if(unit.id == this.heldIndTroops[i].id)
					{
						isTarget = true;
					}
				}
				if(isTarget){
					this.heldIndTroops.RemoveAt(i);
				}
			}
			this.OnUpdated();
		}


		public int GetAmountOfTroops(UnitInfo.Type unitType)
		{
			return this.heldIndTroops.FindAll(delegate(UnitIndDef obj) {
				return obj.type == unitType;
			}).Count;
		}
		/// <summary>
		/// Returns true when held troops plus the barracks' recruiting units plus the new amount
		/// fit the capacity. For example, capacity 20, 15 held, 3 recruiting and amount 2 gives 20
		/// ≤ 20, which is true; amount 3 is false. With no barracks the answer is false.
		/// </summary>
		public bool CanAddTroops(int amount)
		{
			BarracksDef barracksDef = ClientManager.client.userData.village.GetBarracks();

			if(barracksDef!=null){
				return (this.GetTotalTroops() + barracksDef.GetTotalRecruitingUnits() + amount) <= this.GetCapacity();
			}
			return false;
		}

		public List<UnitIndDef> GetTroops()
		{
			// Returns a new list, so callers can change it without changing the held list; the
			// unit objects themselves are shared.
			return new List<UnitIndDef>(this.heldIndTroops);
		}
		public int GetTotalTroops()
		{
			return this.heldIndTroops.Count;
		}
		public UnitIndDef GetTroopById(int id)
		{
			return this.heldIndTroops.Find(delegate(UnitIndDef obj) {
				return obj.id == id;
			});
		}
		public bool IsFull()
		{
			// Uses >=, so a camp exactly at capacity counts as full.
			return this.GetTotalTroops() >= ((TrainingCampLevel)this.GetLevelInfo()).capacity;
		}
		public int GetCapacity()
		{
			return ((TrainingCampLevel)this.GetLevelInfo()).capacity;
		}

		/// <summary>
		/// Groups occupants by unit type: an existing group gets its amount raised by one,
		/// otherwise a new group starts at 1. Unlike the troop methods, this does not call
		/// OnUpdated.
		/// </summary>
		public void AddOccupant( UnitDef unitDef)
		{
			UnitCollectionDef collection = this.occupants.Find(delegate(UnitCollectionDef obj) {
				return obj.unitDef.type == unitDef.type;
			});
			if(collection != null)
			{
				collection.amount++;
			}
			else
			{
				this.occupants.Add(new UnitCollectionDef(){
					unitDef = unitDef,
					amount = 1,
				});
			}
		}
	}
}
