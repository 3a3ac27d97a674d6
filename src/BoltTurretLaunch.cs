/*
 * Marker whose transform BoltTurret uses as the starting point for its strike effects.
 */
using UnityEngine;

public class BoltTurretLaunch : MonoBehaviour
{
    
}
