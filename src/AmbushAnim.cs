/*
 * Passes the animator's TriggerFinishAnim event on to the linked Ambush, which stops the rustling.
 */
using UnityEngine;

public class AmbushAnim : MonoBehaviour 
{
	public Ambush ambush;

	void TriggerFinishAnim()
	{
		ambush.TriggerFinishAnim();
	}
}
