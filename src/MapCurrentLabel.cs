/*
 * Slides a title label between its starting local position and a spot 9 units below it, using
 * 0.6-second iTween moves that ease out on Appear and ease in on Disappear. Start records both
 * positions, so Appear and Disappear depend on it having run first.
 */
using UnityEngine;

public class MapCurrentLabel : MonoBehaviour
{
	public tk2dTextMesh label;
	Vector3 inPos;
	Vector3 outPos;

	void Start(){
		inPos = transform.localPosition;
		outPos = new Vector3 ( inPos.x, inPos.y - 9, inPos.z );
	}

	public void Appear(){
		iTween.MoveTo( gameObject, iTween.Hash( "time", 0.6f,
		                                         "position", inPos,
		                                         "islocal", true,
		                                         "easetype", iTween.EaseType.easeOutCirc));
	}

	public void Disappear(){
		iTween.MoveTo( gameObject, iTween.Hash( "time", 0.6f,
		                                         "position", outPos,
		                                         "islocal", true,
		                                         "easetype", iTween.EaseType.easeInCirc));
	}

	public void Refresh(string title)
	{
		label.text = title.ToUpper();
		label.Commit();
	}
}
