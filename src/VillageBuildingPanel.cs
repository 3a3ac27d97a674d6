/*
 * Holds a building definition, its parent window and a hint type for subclasses. Open marks the
 * panel open, calls the overridable RefreshDisplay, then activates it. Close clears the flag and
 * deactivates it.
 */
using UnityEngine;
using Client.Data.Codex;

public class VillageBuildingPanel : MonoBehaviour
{
	#region Core

	protected Client.Data.VillageBuildingDef buildingDef;
	protected Window2 parentWindow;
	protected HintArrow.Type hintType;

	public bool isOpen { get; private set; }

	#endregion

	#region Public Interface


	public virtual void Init(Client.Data.VillageBuildingDef buildingDef, Window2 parentWindow, HintArrow.Type hintType)
	{
		this.buildingDef = buildingDef;
		this.parentWindow = parentWindow;
		this.hintType = hintType;
	}

	public virtual void Open()
	{
		isOpen = true;

		// The panel is refreshed before it is activated, so it shows current data when it appears.
		RefreshDisplay();
		gameObject.SetActive(true);
	}

	public virtual void Close()
	{
		isOpen = false;
		gameObject.SetActive(false);
	}

	public virtual void RefreshDisplay()
	{
	}
	#endregion
}
