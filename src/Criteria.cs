/*
 * Registry of criteria factories keyed by type string; each GetCriteria call builds a fresh
 * instance filled from the payload, or returns null for an unregistered type.
 */
using UnityEngine;
using System.Collections.Generic;

public class Criteria
{
	public delegate ICriteria criteriaFactory();
	
	private static Dictionary< string, criteriaFactory > criterias = new Dictionary< string, criteriaFactory >();
	
	public static void AddCriteria( string type, criteriaFactory factory ) {
		// Registering a type again replaces its factory.
		criterias[ type ] = factory;
	}
	
	public static ICriteria GetCriteria( string type ) {
		return GetCriteria( type, new JSONWrapper( "{}" ) );
	}
	
	public static ICriteria GetCriteria( string type, JSONWrapper payload ) {
		if ( criterias.ContainsKey( type ) ) {
			ICriteria newCriteria = criterias[ type ]();
			newCriteria.PopulateFromJSON( payload );
			return newCriteria;
		}
		
		return null;
	}
}
