/*
 * Pairs an input element with the editor button type it stands for.
 */
using UnityEngine;

public class VillageIconButton : MonoBehaviour
{
	public InputElement inputElement;
	public VillageEditorUI.ButtonType buttonType;
}
