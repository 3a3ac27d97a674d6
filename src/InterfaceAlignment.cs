/*
 * Component whose only content is a public ScaleAlignment field.
 */
using UnityEngine;

public class InterfaceAlignment : MonoBehaviour {
	public ScaleAlignment scaleAlignment;

}
