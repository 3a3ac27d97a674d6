/*
 * A text label paired with an icon that, when centre-aligned, shifts itself so the pair stays
 * centred as the text width changes. Values set before Start are queued and applied once Start has
 * measured the meshes.
 */
using UnityEngine;

public class UICurrencyText : UIGameText {
    public GeekSprite icon;
    public TextAlign align = TextAlign.RIGHT;

    private Vector3 textMaxPos;
    private Vector3 iconMaxPos;

    private float midX;
    private float leftX;
    private Vector3 origPos;

    private int num;

    string queueText = string.Empty;
    bool hasStarted = false;

    void Start() 
    {
        origPos = transform.localPosition;
        textMaxPos = mainLabel.GetComponent<MeshFilter>().sharedMesh.bounds.max;
        iconMaxPos = icon.gameObject.GetComponent<MeshFilter>().sharedMesh.bounds.max;

        // midX is the point halfway between the right edge of the text and the right edge of the
        // icon. CENTER alignment keeps this point fixed.
        midX = textMaxPos.x + (((iconMaxPos.x - textMaxPos.x)) / 2);
        leftX = textMaxPos.x;
        hasStarted = true;

        if(queueText.Length > 0)
        {
            UpdateValue(queueText);
        }
    }
	
	public void UpdateValue(int num) 
    {
        // Formats with group separators and no decimals, for example 12345 becomes "12,345" in a
        // culture that groups with commas.
        UpdateValue(string.Format("{0:n0}", num));
	}

    public void UpdateValue(string text)
    {
        if (!hasStarted)
        {
            // Only the latest value before Start is kept. Start replays it if it is non-empty.
            queueText = text;
            return;
        }

        UpdateText(text);

        Mesh mainMesh = mainLabel.GetComponent<MeshFilter>().sharedMesh;
        mainMesh.RecalculateBounds();

        switch (align)
        {
            case TextAlign.LEFT:
                // Left aligned needs no adjustments
                break;

            case TextAlign.CENTER:
                textMaxPos = mainMesh.bounds.max;
                float newMidX = textMaxPos.x + (((iconMaxPos.x - textMaxPos.x)) / 2);
                // Moves the whole object against the midpoint's shift. Example: the text's right
                // edge moving from 4 to 8, with the icon edge at 20, moves the midpoint from 12 to
                // 14, so the object moves 2 units left.
                transform.localPosition = new Vector3(origPos.x - (newMidX - midX), origPos.y, origPos.z);
                break;

            case TextAlign.RIGHT:
                // Right aligned needs no adjustments
                break;
        }
    }
}
