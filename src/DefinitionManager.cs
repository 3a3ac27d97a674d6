/*
 * Component holding definitions keyed by a type value; GetDefinitionByType returns the first with
 * an equal type, or null when none match.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public abstract class DefinitionManager< T, U > : BaseDefinitionManager where T: ManagedDefinition< U >
{
	public T[] definitions;
	
	public T GetDefinitionByType( U type )
	{
		foreach ( T definition in definitions )
		{
			if ( definition.type.Equals( type ) )
			{
				return definition;
			}
		}
		
		return null;
	}

	[ContextMenu("Build Enums")]
	public override void RefreshDefinitions() 
	{}

}
