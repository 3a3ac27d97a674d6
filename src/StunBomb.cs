/*
 * Init grows the radius object from 0.1 to targetScale over 0.8 s with easeOutCirc. At the same
 * time a separate tween from 1 to 0 drives OnUpdateRadius, which fades the tint's alpha.
 */
using UnityEngine;

public class StunBomb : MonoBehaviour
{
    public GameObject radiusObj;

    private float targetScale;
    
    public void Init(float targetScale)
    {
        this.targetScale = targetScale;

        radiusObj.transform.localScale = Vector3.one*0.1f;

        iTween.ScaleTo(radiusObj, iTween.Hash("time", 0.8f, "scale", Vector3.one*this.targetScale, "easetype", iTween.EaseType.easeOutCirc, "onupdate", "OnUpdateRadius"));
        iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "onupdate", "OnUpdateRadius", "easetype", iTween.EaseType.easeInSine));
    }

    void OnUpdateRadius(float val)
    {
        // Writes to sharedMaterial, so every renderer that uses that material fades together.
        radiusObj.renderer.sharedMaterial.SetColor("_TintColor", new Color(1, 1, 1, val));
    }

	public static string GetThrowDownName()
	{
		return "StunThrowDown";
	}
	
	public static string GetEffectName()
	{
		return "StunBomb1Explosion";
	}
}
