/*
 * Empty marker whose transform ArrowTurret.RefreshModel uses as the arrow launch point.
 */
using UnityEngine;

public class ArrowTurretLaunch : MonoBehaviour
{
    
}
