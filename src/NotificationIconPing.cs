/*
 * Runs a two-second pulse on three sprites: StartPing shows the object and has iTween drive
 * UpdatePer from 0 to 1, fading the colour's alpha to zero.
 */
using UnityEngine;

public class NotificationIconPing : MonoBehaviour {

	public GeekSprite mid;
	public GeekSprite left;
	public GeekSprite right;
	Color col;

	float startScale= 48f;
	float time = 2f;
	
	public void StartPing(Color col){
		this.col = col;
		gameObject.SetActive(true);
		iTween.ValueTo(gameObject, iTween.Hash("time",2f ,"from",0f, "to", 1f, "onupdatetarget", gameObject, "onupdate", "UpdatePer" ));
	}

	public void StopPing(){
		gameObject.SetActive(false);
		iTween.Stop(gameObject);
	}


	void UpdatePer(float val){
		col.a = 1-val;
		// Scale grows linearly from 48 to 96; at val 0.5 it is 72.
		right.config.scale = startScale + startScale*val;
		right.config.color = col;
		right.RegenerateMesh();

		left.config.scale = startScale + startScale*val;
		left.config.color = col;
		left.RegenerateMesh();

		mid.config.scale = startScale + startScale*val;
		mid.config.color = col;
		mid.RegenerateMesh();
		
	}
}
