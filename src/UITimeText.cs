/*
 * A time label that keeps its icon just left of the text. After every update, the icon is placed 2
 * units past the text mesh's measured width.
 */
using UnityEngine;

public class UITimeText : UIGameText 
{
    public GeekSprite icon;
    public TextAlign align = TextAlign.RIGHT;
    
    private Vector3 textMinPos;
    private Vector3 iconMaxPos;

    private float midX;
    private float leftX;
    private Vector3 origPos;

    private int num;

    void Start() 
    {
    }

    public void UpdateValue(string text)
    {        
        UpdateText(text);

        Mesh mainMesh = mainLabel.GetComponent<MeshFilter>().sharedMesh;
        mainMesh.RecalculateBounds();

        // extents.x * 2 is the mesh width, so a 30-unit-wide text puts the icon 32 units left of
        // the label.
        icon.transform.localPosition = mainLabel.transform.localPosition - new Vector3(2 + mainMesh.bounds.extents.x * 2, 0, 0);
    }
}
