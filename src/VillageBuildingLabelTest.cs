/*
 * Holds a village building, its title label and its input element.
 */
using UnityEngine;

using Client.Data;

public class VillageBuildingLabelTest : MonoBehaviour
{
	public VillageBuildingDef villageBuildingDef;
	public tk2dTextMesh titleLabel;
	public InputElement inputElement;
}
