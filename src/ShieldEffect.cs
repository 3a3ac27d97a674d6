/*
 * Only supplies the fixed name string "ShieldEffect" through a static method.
 */
using UnityEngine;

public class ShieldEffect : MonoBehaviour
{
	public static string GetEffectName()
	{
		return "ShieldEffect";
	}
}
