/*
 * An empty MonoBehaviour type with no fields or methods.
 */
using UnityEngine;

public class ComplexSprite : MonoBehaviour {

}
