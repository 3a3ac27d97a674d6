/*
 * Turns on either the editor camera and light or the gameplay camera and light, depending on the
 * game mode, and applies the scene's mode on Awake.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour {

	public Camera editorCamera;
	public GameObject editorLight;
	public Camera gameplayCamera;
	public GameObject gameplayLight;

	private void Awake() {
		SwitchTo( GameSceneSettings.mode );
	}

	public void SwitchTo (GameMode mode) {
		switch(mode) {
			case GameMode.EDIT:
				editorCamera.gameObject.SetActive(true);
				editorLight.SetActive(true);
				gameplayCamera.gameObject.SetActive(false);
				gameplayLight.SetActive(false);
				break;
			case GameMode.GAME:
				editorCamera.gameObject.SetActive(false);
				editorLight.SetActive(false);
				gameplayCamera.gameObject.SetActive(true);
				gameplayLight.SetActive(true);
				break;
			// CAMP_RAID uses the same editor pair as EDIT. A mode not listed here changes nothing.
			case GameMode.CAMP_RAID:
				editorCamera.gameObject.SetActive(true);
				editorLight.SetActive(true);
				gameplayCamera.gameObject.SetActive(false);
				gameplayLight.SetActive(false);
				break;
		}
	}
}
