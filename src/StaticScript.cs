/*
 * Awake places each subclass instance under one shared StaticScripts container, created once and
 * kept across scene loads.
 */
using UnityEngine;

public class StaticScript : MonoBehaviour {

	static GameObject container = null;

	protected virtual void Awake () {

		if(!container)
		{
			container = new GameObject("StaticScripts");
			GameObject.DontDestroyOnLoad(container);
		}

		transform.parent = container.transform;
		GameObject.DontDestroyOnLoad(this.gameObject);
	}
}
