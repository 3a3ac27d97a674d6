using Client.Handlers;
using Client.Data;
using Client.GUI;
using Client.Data.Codex;
using Client.Events;

public class QuestsButtonNotificaion : UnityEngine.MonoBehaviour {
	
	void Start () {
	}
	
	void Update () {
	}
}
