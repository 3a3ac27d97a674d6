/*
 * Holds the location for an editable list entry and shows its name in upper case. Both are set in
 * Init, and the location can only be assigned from inside this class.
 */
using System;
using UnityEngine;
using Client;
using Client.Data.Codex;

public class LocationEditItem : MonoBehaviour
{
	public InputElement inputElement;
	public LocationInfo locationInfo{ get; private set; }
	public tk2dTextMesh label;

	public void Init( LocationInfo locationInfo )
	{
		this.locationInfo = locationInfo;

		label.text = locationInfo.name.ToUpper();
		label.Commit();
	}
}
