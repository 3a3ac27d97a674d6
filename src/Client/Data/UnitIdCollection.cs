/*
 * Plain holder pairing an id with an amount, with no JSON support.
 */
using UnityEngine;

namespace Client.Data {
	public class UnitIdCollection {
		
		public int id;
		public int amount;
	
		public UnitIdCollection ()
		{
			
		}
	}
}
