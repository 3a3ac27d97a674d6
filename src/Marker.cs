/*
 * Rotating marker that stays on the "Hidden" layer until placed; Place moves it, switches it to
 * the "Unit" layer and passes the click target and the old and new positions to its hero.
 */
using UnityEngine;

public class Marker : MonoBehaviour {
	
	public Hero3 hero;

	//start_additional
	public bool isVisible;

	void Awake () {
		gameObject.layer = LayerMask.NameToLayer("Hidden");
	}

	public void Place(Vector3 pos, Attackable clickTarget){
		Vector3 oldPos = transform.position;
		transform.position = pos;

		isVisible = true;

		gameObject.layer = LayerMask.NameToLayer("Unit");
		if(hero != null){
			hero.UpdateClickTarget(clickTarget);
			hero.UpdateMarker(pos, oldPos);
		}
	}

	public void Hide(){
		if(isVisible){
			isVisible = false;
			gameObject.layer = LayerMask.NameToLayer("Hidden");
		}
	}
	//end_additional

	void OnDisable(){
		//set hero to null in case it gets absorbed by the garage
		hero = null;
	}

	void Update () {
		// Spins 100 degrees per second about world up.
		transform.RotateAround (transform.position, Vector3.up, 100 * Time.deltaTime);
	}
}
