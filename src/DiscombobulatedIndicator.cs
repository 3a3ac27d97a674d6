/*
 * Bobs the object 0.5 units up and back in world space, two seconds each way, with sine easing and
 * no end.
 */
using UnityEngine;

public class DiscombobulatedIndicator : MonoBehaviour
{
	void Start()
	{
		iTween.MoveBy(this.gameObject, iTween.Hash("time", 2.0f,
		              "amount", new Vector3(0, 0.5f, 0),
		              "easetype", iTween.EaseType.easeInOutSine,
		              "looptype", iTween.LoopType.pingPong,
		              "space", Space.World));
	}
}
