/*
 * An empty marker component; CrystalOutcrop.Die finds it among its children and hides its object.
 */
using Client.Data.Codex;
using UnityEngine;

public class CrystalOutcropCrystal : MonoBehaviour 
{
}
