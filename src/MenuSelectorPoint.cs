using UnityEngine;
using System;

[Serializable]
public class MenuSelectorPoint {
	public string id;
	public MenuSelectorPointType type = MenuSelectorPointType.ASAP;
	public Transform parent;
	public Transform leftPos;
	public Transform rightPos;
	public GameObject coreObj;

	/// <summary>
	/// Checks whichever side markers exist. coreObj is consulted only when both sides are null, and
	/// with nothing assigned the point counts as inactive.
	/// </summary>
	public bool IsActive() {
		if (leftPos == null) { //POINT IS ON THE RIGHT SIDE
			if (rightPos != null) {
				return rightPos.gameObject.activeInHierarchy;
			} else if (coreObj != null) {
				return coreObj.activeInHierarchy;
			}
		} else if (rightPos == null) { //POINT IS ON THE LEFT SIDE
			if (leftPos != null) {
				return leftPos.gameObject.activeInHierarchy;
			} else if (coreObj != null) {
				return coreObj.activeInHierarchy;
			}
		} else { //POINT IS ON BOTH SIDE
			return leftPos.gameObject.activeInHierarchy || rightPos.gameObject.activeInHierarchy;
		}
		return false;
	}
}
