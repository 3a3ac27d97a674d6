/*
 * A base label that sets its tk2dTextMesh text and commits it so the mesh rebuilds.
 */
using UnityEngine;

public class UIGameText : MonoBehaviour {
    public tk2dTextMesh mainLabel;

	public void UpdateText(string label)
    {
        mainLabel.text = label;
		mainLabel.Commit();
    }
}
