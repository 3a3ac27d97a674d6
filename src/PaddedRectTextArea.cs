/*
 * Keeps a TextMesh's text wrapped to a length taken from the rect's inner width. It re-wraps when
 * text is set or when the width changes.
 */
using UnityEngine;

public class PaddedRectTextArea : MonoBehaviour
{
    public PaddedRect rect;
    public TextMesh target;
    public float sizeMulti = 1.0f;
    private float lastWidth;

    private string _text = string.Empty;
    public string text
    {
        get
        {
            return _text;
        }
        set
        {
            _text = value;
            Wrap();
        }
    }

    void Start()
    {
        // Taking the mesh's text at start makes the current content the source text that later
        // wraps re-flow.
        text = target.text + string.Empty;
    }

    void LateUpdate()
    {
        if (!FloatExtensions.Approximately(rect.innerWidth, lastWidth))
            Wrap();
    }

    void Wrap()
    {
        lastWidth = rect.innerWidth;
        // For example, an inner width of 12.7 with sizeMulti 2 gives a length of 25.
        int wordLength = Mathf.FloorToInt(rect.innerWidth * sizeMulti);
        target.text = (_text + string.Empty).Wrap(wordLength);
    }
}
