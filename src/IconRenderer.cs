/*
 * Empty MonoBehaviour component with no fields or behaviour of its own.
 */
using UnityEngine;
using Client.Data;

public class IconRenderer : MonoBehaviour
{
	
}
