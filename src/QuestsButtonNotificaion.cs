/*
 * Behaviour component with empty Start and Update callbacks.
 */
using Client.Data;
using Client.Data.Codex;

public class QuestsButtonNotificaion : UnityEngine.MonoBehaviour {
	
	void Start () {
	}
	
	void Update () {
	}
}
