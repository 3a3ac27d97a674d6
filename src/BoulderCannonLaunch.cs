/*
 * An empty marker component; BoulderCannon.RefreshModel finds it in the current model and uses its
 * transform as the launch point.
 */
using UnityEngine;

public class BoulderCannonLaunch : MonoBehaviour 
{
	
}
