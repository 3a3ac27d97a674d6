/*
 * Base type for placeable rows; its virtual Refresh does nothing until a subclass overrides it.
 */
using UnityEngine;
using Client.Data.Codex;
using Client.Data;

public class VillageArchitectPlaceablesListItemBase : MonoBehaviour
{	
	public virtual void Refresh()
	{

	}		
}
