/*
 * Plays a set of particle systems and any attached audio. When isCached is set, it then hands the
 * object to Spawner2.Destroy2 after destroyTime seconds.
 */
using System.Collections;
using UnityEngine;

public class RepeatThisTimed : MonoBehaviour
{
    public bool isCached;
    public float destroyTime;
    public ParticleSystem[] targetParticleEmitters;

    protected virtual void OnEnable()
    {
        Do();
    }

    public void Do()
    {
        foreach(var pe in targetParticleEmitters)
        {
            pe.Play();
        }
		
		if(audio != null)
		{
			audio.Play();
		}

        // Started by name so that Cancel can stop it with StopCoroutine(string).
        StartCoroutine("GetRid");
    }

    public void Cancel()
    {
        StopCoroutine("GetRid");
    }

    IEnumerator GetRid()
    {
        // When isCached is false nothing is removed, and the object stays.
        if (isCached)
        {
            yield return new WaitForSeconds(destroyTime);
            Spawner2.Destroy2(gameObject);
        }
    }
}
