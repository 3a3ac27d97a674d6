using UnityEngine;

// Where a battle's hero enters the start section, and the spot the intro walks him to.
public class TerrainStartInfo : MonoBehaviour
{
    public Transform startLocation;
    public Transform targetLocation;
}
