/*
 * Unity component that tags its GameObject with a public FactionType value.
 */
using UnityEngine;

public class Faction : MonoBehaviour {

    public FactionType type;
}
