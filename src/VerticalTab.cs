/*
 * Holds the input element and icon sprite for one vertical tab.
 */
using UnityEngine;

public class VerticalTab : MonoBehaviour
{
	public InputElement inputElement;
	public GeekSprite icon;
}
