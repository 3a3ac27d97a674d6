/*
 * Component whose only state is a public reference to a Collectable, held in the field parent.
 */
using UnityEngine;

public class CollectableTrigger : MonoBehaviour
{
	public Collectable parent;
	
}
