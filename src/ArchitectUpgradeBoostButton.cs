/*
 * A button whose 9-slice sprite turns gold when Refresh gets a met requirement, and locked
 * otherwise.
 */
using UnityEngine;

public class ArchitectUpgradeBoostButton : MonoBehaviour {
	public InputElement inputElement;
	public GeekSprite9Slice sprite;

	public void Refresh(bool isReqMet) {
		if(isReqMet) {
			sprite.ChangeToGold();
		} else {
			sprite.ChangeToLocked();
		}
	}
}
