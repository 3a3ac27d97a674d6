/*
 * Marker component whose renderer BoltTurret recolours to match the team faction.
 */
using UnityEngine;

public class BoltTurretCrystal : MonoBehaviour
{
}
