/*
 * Tints the equip button's sprite white when requirements are met, and locked otherwise.
 */
using UnityEngine;
using Client;
using Client.Data;

public class EquipButton : MonoBehaviour 
{
	public InputElement inputElement;
	public GeekSprite9Slice sprite;

	public void Refresh(bool isReqMet)
	{
		if (isReqMet)
		{
			sprite.ChangeToWhite();
		}
		else
		{
			sprite.ChangeToLocked();
		}
	}
}
