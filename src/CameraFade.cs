/*
 * Runs after the camera renders and copies each frame to the destination through a material,
 * passing it the source texture and blackLevel as "_Alpha".
 */
using UnityEngine;

public class CameraFade : MonoBehaviour
{
    public Material s_BoostMaterial;
    public float blackLevel = 0.15f;

    private void OnRenderImage(RenderTexture source, RenderTexture dest)
    {
        s_BoostMaterial.SetTexture("_MainText", source);
        s_BoostMaterial.SetFloat("_Alpha", blackLevel);
        s_BoostMaterial.SetPass(0);
        Graphics.Blit(source, dest, s_BoostMaterial);
    }
}
