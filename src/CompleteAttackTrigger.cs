/*
 * When the instantiated hero model enters, reports a ReachSection location requirement for the
 * linked terrain section's def id to the game scene manager.
 */
using Client.Data.Codex;
using UnityEngine;

public class CompleteAttackTrigger : MonoBehaviour
{
    public TerrainSection terrainSection;

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.name == "main male model 03(Clone)")
        {
            GameSceneManager.instance.ApplyLocationRequirement(new LocationCompleteRequirement
            {
                type = LocationCompleteRequirement.Type.ReachSection,
                targetType = terrainSection.def.id
            });
        }
    }
}
