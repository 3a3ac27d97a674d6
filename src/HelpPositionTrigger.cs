/*
 * Sets the scene's current help location to this trigger's transform when the hero model enters,
 * cloned or not.
 */
using UnityEngine;

public class HelpPositionTrigger : MonoBehaviour
{
    public Transform location;

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.name == "main male model 03" || col.gameObject.name == "main male model 03(Clone)")
        {
            GameSceneManager.instance.SetCurrentHelpLocation(location);
        }
    }
}
