using UnityEngine;

/// <summary>
/// Base for recipe list rows; its Refresh does nothing.
/// </summary>
public class VillageMageTowerRecipesListItemBase : MonoBehaviour {

    public virtual void Refresh() {

    }
}
