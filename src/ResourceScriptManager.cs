/*
 * Caches one component per type, loaded from a Resources prefab named after the type. With
 * createInstance, the prefab is instantiated; otherwise the component on the prefab asset itself
 * is returned.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ResourceScriptManager {
	private static Dictionary< Type, MonoBehaviour > instances = new Dictionary< Type, MonoBehaviour >();
	
	public static T GetInstance< T > () where T : MonoBehaviour {
		return GetInstance< T >( false );
	}
	
	public static T GetInstance< T > ( bool createInstance ) where T : MonoBehaviour {
		Type type = typeof( T );
		
		// Once a type is cached, the createInstance flag of later calls has no effect.
		if ( instances.ContainsKey( type ) ) {
			return instances[ type ] as T;
		}
		
		T instance;
		
		if ( createInstance ) {
			instance = ( UnityEngine.Object.Instantiate( Resources.Load( type.Name ) ) as GameObject ).GetComponent< T >();
		} else {
			instance = ( Resources.Load( type.Name ) as GameObject ).GetComponent< T >();
		}
		
		instances.Add( type, instance );
		
		return instance;
	}
}
