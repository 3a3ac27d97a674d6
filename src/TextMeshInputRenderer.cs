/*
 * Renders a TextInputElement's display text into the required TextMesh every frame, wrapped in a
 * color tag. The text uses invalidColor after a failed validation until the next text update, and
 * validColor otherwise. While editing, a cursor is appended for half a second and then hidden for
 * half a second.
 */
using UnityEngine;
using System.Globalization;

[RequireComponent(typeof(TextMesh))]
[RequireComponent(typeof(TextInputElement))]
public class TextMeshInputRenderer : MonoBehaviour
{
	private TextInputElement textInput;
	private TextMesh textMesh;

	public bool showCursor = true;
	public int wordWrap = -1;

	private bool highlightAsInvalid = false;

	public Color validColor = Color.white;
	public Color invalidColor = Color.red;

	void Awake()
	{
		textInput = GetComponent<TextInputElement>();
		textMesh = GetComponent<TextMesh>();
		// The TextMesh's initial text becomes the input's default text, so it serves as the
		// placeholder.
		textInput.SetText(textMesh.text, true);
	}

	void OnEnable()
	{
		textInput.OnUpdate += HandleTextUpdate;
		textInput.OnValidateFail += HandleValidateFailed;
	}

	void OnDisable()
	{
		textInput.OnUpdate -= HandleTextUpdate;
		textInput.OnValidateFail -= HandleValidateFailed;
	}

	void HandleTextUpdate ()
	{
		highlightAsInvalid = false;
	}

	void HandleValidateFailed ()
	{
		highlightAsInvalid = true;
	}

	private void Update()
	{
		string dText;

		if(textInput.IsEditing())
		{
			// At Time.time 1.2, (int)2.4 is 2, which is even, so | is shown. At 1.6, (int)3.2 is
			// 3, which is odd, so the cursor is hidden.
			dText = textInput.GetDisplayText() + (showCursor ? ((int)(Time.time * 2) % 2 == 0 ? "|" : string.Empty) : string.Empty);
		} else {
			dText = textInput.GetDisplayText();
		}
		if(wordWrap > 0)
		{
			// This wrap is applied after GetDisplayText's own wrapping and includes the cursor.
			dText = dText.Wrap(wordWrap); 
		}

		Color col = highlightAsInvalid ? invalidColor : validColor ;
	
		// The color tag takes effect only through TextMesh rich text.
		dText = "<color=\"#" + ColorToHex(col) + "\">" + dText + "</color>";
		textMesh.text = dText;
	}

	private string ColorToHex(Color32 color)
	{
		// Alpha is dropped, so Color.red gives FF0000.
		string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
		return hex;
	}

	private Color HexToColor(string hex)
	{
		byte r = byte.Parse(hex.Substring(0,2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2,2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4,2), NumberStyles.HexNumber);
		return new Color32(r,g,b, 255);
	}
}
