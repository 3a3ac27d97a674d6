/*
 * Builds the playable hero at Awake: loads and instantiates the hero model from Resources, tags
 * and layers it, parents it under this object, then moves this object's children onto the model.
 * It attaches a Hero3 component and hands it the inspector-set scene references, adds a
 * rotation-locked Rigidbody and a capsule collider, assigns the animator controller, and only then
 * calls CustomLateAwake so Hero3 starts from the finished setup.
 */
using UnityEngine;

public class Hero3Creator : MonoBehaviour
{
    public RuntimeAnimatorController animController;
    public AttackTrigger attackTrigger;
    public Transform introCamHolder;
    public Transform followHolder;
    public Transform deathCamLocation;
    public Transform navDirection;
    public Light gameSpotlight;
    public GameObject villageEditCam;
    public Camera headCam;
    public HeroFollowLocation[] followLocations;
    public GameObject audioListenerHolder;
    public GameObject meleeCritStrikeEffect;

    void Awake()
    {
        GameObject heroPrefab = Instantiate(Resources.Load("Models/Hero/main male model 03")) as GameObject;
        heroPrefab.tag = "Target";
        heroPrefab.layer = LayerMask.NameToLayer("Hero");
        heroPrefab.transform.parent = transform;
        heroPrefab.transform.localRotation = Quaternion.identity;

        // Walks backward because each reparent removes a child, which would shift the indices
        // still to be visited in a forward loop.
        for (int i = transform.childCount - 1; i >= 0; --i)
        {
            Transform tf = transform.GetChild(i);

            tf.parent = heroPrefab.transform;
        }

        Hero3 heroScript = heroPrefab.AddComponent<Hero3>();

        heroScript.attackTrigger = attackTrigger;
        heroScript.introCamHolder = introCamHolder;
        heroScript.followHolder = followHolder;
        heroScript.gameSpotlight = gameSpotlight;
        heroScript.villageEditCam = villageEditCam;
        heroScript.followLocations = followLocations;
        heroScript.deathCamLocation = deathCamLocation;
        heroScript.navDirection = navDirection;
        // The nav direction transform is reset to its parent's origin with no local rotation.
        heroScript.navDirection.localPosition = Vector3.zero;
        heroScript.navDirection.localRotation = Quaternion.identity;
        heroScript.headCam = headCam;
        heroScript.audioListenerGO = audioListenerHolder;
        heroScript.meleeCritStrikeEffect = meleeCritStrikeEffect;
        Rigidbody rb = heroPrefab.AddComponent<Rigidbody>();

        rb.mass = 90;
        // Freezing rotation keeps physics from tipping the character while it still moves under
        // forces.
        rb.constraints = RigidbodyConstraints.FreezeRotation;

        CapsuleCollider col = heroPrefab.AddComponent<CapsuleCollider>();

        // Centre 0.9 with height 1.83 puts the capsule's base at about 0.9 − 0.915 = −0.015,
        // roughly at the model's feet.
        col.center = new Vector3(0, 0.9f, 0);
        col.radius = 0.5f;
        col.height = 1.83f;

        heroPrefab.GetComponent<Animator>().runtimeAnimatorController = animController;
        // Called after every field, component and the animator controller are in place.
        heroScript.CustomLateAwake();

        GetComponentInChildren<HealthBar>().gameObject.SetActive(false); // health bar of the hero is individually controlled
    }
}
