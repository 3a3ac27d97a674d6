/*
 * Asks for a number of defences to attack in a region, giving a rating value and the ids already
 * scouted. Populate sends the three plain values, then the scouted ids as a JSON array.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Client
{
	public class FetchDefencesToAttackRequest : FreezerRequest
	{	
		private List<string> previousScouts = new List<string>();
		private int amount;
		private string region;
		private int rating;

		public FetchDefencesToAttackRequest(int amount, string region, int rating, List<string> previousScouts)
		{
			this.amount = amount;
			this.region = region;
			this.rating = rating;
			this.previousScouts = previousScouts;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.fetchDefencesToAttack";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("amount", amount);
			form.Add("region", region);
			form.Add("rating", rating);
			
			// The ids are copied into an ArrayList for MiniJSON; a list of "a" and "b" becomes the
			// text ["a","b"], an empty list becomes [], and a null list throws in the loop.
			ArrayList ar = new ArrayList();
			foreach(string key in previousScouts)
			{
				ar.Add(key);
			}
			
			form.Add("prev", MiniJSON.jsonEncode(ar));
			// A random float from 0 to 999999 is added, so two requests with the same arguments
			// still carry different form values.
			form.Add("rnd", UnityEngine.Random.Range(0f,999999f));
		}
	}
}
