/*
 * The base weapon component holds the damage source that its subclasses share.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
        public HealthDamageSource damageSource;
}
