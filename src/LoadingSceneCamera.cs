/*
 * Adds an iTween camera-fade overlay, animates it for one second, and waits out that second.
 */
using System.Collections;
using UnityEngine;
using Client;

public class LoadingSceneCamera : MonoBehaviour {

    public IEnumerator FadeOut() {
        iTween.CameraFadeAdd();
        iTween.CameraFadeDepth(-5);
        iTween.CameraFadeTo(0,1);
        yield return new WaitForSeconds(1);
    }
}
