/*
 * Makes an InputElement an editable text field. A click starts editing and opens a touch keyboard.
 * Update then applies typed characters and backspace, and editing ends on Enter, Tab, keyboard
 * done, leaving the element, or a press reported by the camera's input handler. Restrict filters
 * and truncates the text, and StopInput restores the default text when the field is empty.
 * Validate checks the email format, the length and whether the text differs from the default.
 * OnUpdate fires when the text changes, and OnValidateFail fires on each failed check.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

[RequireComponent(typeof(InputElement))]
public class TextInputElement : MonoBehaviour
{
    public event System.Action OnUpdate;
    public event System.Action OnValidateFail;

    /// <summary>
    /// Looked up on every access, and RequireComponent guarantees one is present.
    /// </summary>
    public InputElement input { get { return GetComponent<InputElement>(); } }

	public string inputText = string.Empty;
	/// <summary>
	/// Placeholder text: it is cleared when editing starts, restored when editing ends empty, and
	/// rejected by Validate.
	/// </summary>
	private string defaultText = string.Empty;

	/// <summary>
	/// Restrict enforces maxLength, while minLength is checked only in Validate.
	/// </summary>
	public int minLength = 3;
	public int maxLength = 45;
	/// <summary>
	/// maxDisplayLength limits the displayed tail, and maxDisplayPerLine is the wrap width used
	/// when multiLine is set.
	/// </summary>
	public int maxDisplayLength = 10000;
	public int maxDisplayPerLine = 10000;
	public List<string> invalidCharacters = new List<string>();
	public bool multiLine = false;

	public bool forceAlphaNumeric = false;
	public bool resetOnStart = false;

	public enum ValidationType
	{
		TEXT,
		PASSWORD,
		NUMERIC,
		EMAIL,
	}

    private CameraInputHandler _cameraInput;
    /// <summary>
    /// The setter moves the DOWN-press subscription from the old handler to the new one, so at most
    /// one handler is subscribed, and setting null unsubscribes.
    /// </summary>
    private CameraInputHandler cameraInput
    {
        set
        {
            if (_cameraInput != null)
            {
                _cameraInput.inputAction -= HandleGlobalInputAction;
            }

            _cameraInput = value;

            if (_cameraInput != null)
            {
                _cameraInput.inputAction += HandleGlobalInputAction;
            }
        }
    }

	public ValidationType type = ValidationType.TEXT;

	private bool isEditing = false;
	private TouchScreenKeyboard keyboard;

	// Update is called once per frame
	void Update ()
	{
		// Runs outside the editing check, since StopInput itself returns early when not editing.
		if (keyboard != null && keyboard.done)
		{
			StopInput();
		}

		if (isEditing)
		{
			// Snapshot taken so OnUpdate is raised when this frame's input changed the text.
			string pText = inputText;
			if (Input.GetKeyUp(KeyCode.Tab))
			{
				StopInput();
			}
			else
			{
				foreach(char c in Input.inputString)
				{
					if (c == "\b"[0])
					{
						// Backspace on empty text does nothing.
						if(inputText.Length != 0)
						{ 
							inputText = inputText.Substring(0, inputText.Length - 1);
						}
					}
					else if (c == "\n"[0] || c == "\r"[0])
					{ 
						StopInput();
					}
					else
					{
						// Tab characters are never inserted.
						if (c == "\t"[0])
						{
							continue;
						}
						// In NUMERIC mode a non-digit becomes the empty string, so typing a5 adds
						// only 5.
						inputText += type == ValidationType.NUMERIC ? new Regex("[^0-9]").Replace(c.ToString(), string.Empty) : c.ToString();
					}
				}

				// Non-empty touch keyboard text replaces whatever the key events produced this
				// frame.
				if (keyboard != null && keyboard.text.Length > 0)
				{
					inputText = keyboard.text;	
				}

				Restrict();
			}
			if(inputText != pText){

				RaiseUpdateEvent();
			}
		}
	}
    private void HandleGlobalInputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        if (action == InputElement.InputAction.DOWN)
        {
            StopInput();
        }
    }
	public bool IsEditing()
	{
		return isEditing;
	}

	public string GetText ()
	{
		return inputText;
	}

	public void SetText(string newText, bool isDefault)
	{
		inputText = newText;
		if (isDefault)
		{
			defaultText = newText;
		}
		Restrict();
		RaiseUpdateEvent();
	}

	public void SetText(string newText)
	{
		SetText(newText, false);
	}

	public string GetDisplayText()
	{ 
		string displayText = inputText;
		// Masks with one asterisk per character unless the text equals the default, so abc shows
		// as ***.
		if(type == ValidationType.PASSWORD && inputText != defaultText)
		{
			displayText = string.Empty;
			for(int i = 0; i < inputText.Length; ++i)
			{
				displayText += "*" ;
			}
		}

		if(displayText.Length > maxDisplayLength)
		{
			// Keeps the tail of the text: with maxDisplayLength 3, abcde shows as cde.
			displayText = displayText.Substring(displayText.Length - maxDisplayLength);
		}
		if(multiLine)
		{
			displayText = displayText.Wrap(maxDisplayPerLine);
		}
		return displayText;
	}

	void OnEnable()
	{
		input.removeOnOut = false;
		input.inputAction += HandleInputInputAction;
	}
	public void StartInput()
    {
		if(isEditing)
		{
			return;
		}

        isEditing = true;
		// Default text is cleared so typing starts from an empty field, and resetOnStart clears
		// any existing text as well.
		if(inputText == defaultText || resetOnStart)
		{
			inputText = string.Empty;
			RaiseUpdateEvent();
		}

        // The keyboard opens with the current text, which may have just been cleared.
        keyboard = TouchScreenKeyboard.Open(GetText(), type == ValidationType.NUMERIC ? TouchScreenKeyboardType.NumberPad : TouchScreenKeyboardType.Default);
	}

	protected virtual void RaiseUpdateEvent()
	{
		if(OnUpdate != null)
		{
			OnUpdate();
		}
	}

	private void Restrict()
	{
		string pText = inputText;

		if(forceAlphaNumeric)
		{
			// Keeps letters, digits, underscore, space and the bracket and punctuation characters
			// listed in the class, and removes everything else.
			string pattern = "[^0-9a-zA-Z_!|?()[\\]{}<> ]";
			Regex reg = new Regex(pattern);
			inputText = reg.Replace(inputText, string.Empty);
		}

		// Each entry is removed as a substring, so an entry can be longer than one character.
		foreach(string s in invalidCharacters)
		{
			inputText = inputText.Replace(s, string.Empty);
		}
		if(inputText.Length > maxLength)
		{
			// Keeps the first maxLength characters: with maxLength 3, abcd becomes abc.
			inputText = inputText.Substring(0, maxLength);
		}

		// Raises only when filtering changed the text, and callers may raise OnUpdate again
		// afterwards.
		if(inputText != pText)
		{
			RaiseUpdateEvent();
		}
	}

	private void RaiseValidateFailEvent()
	{
		if(OnValidateFail != null)
		{
			OnValidateFail();
		}
	}

	public bool Validate()
	{
		if(type == ValidationType.EMAIL)
		{
			//http://www.regular-expressions.info/email.html
			string emailRegex = @"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""|([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)*)(?<!\.)@[a-z0-9][\w\.-]*[a-z0-9]\.[a-z][a-z\.]*[a-z]$";	
			// Matches case-insensitively, and the length and default checks below still apply to
			// an address that passes.
			if(! Regex.IsMatch(inputText, emailRegex, RegexOptions.IgnoreCase))
			{
				RaiseValidateFailEvent();
				return false;
			}
		}
		if(inputText.Length < minLength)
		{
			RaiseValidateFailEvent();
			return false;
		}
		if(inputText.Length > maxLength)
		{
			RaiseValidateFailEvent();
			return false;
		}
		// Untouched default text counts as invalid.
		if(inputText == defaultText)
		{
			RaiseValidateFailEvent();
			return false;
		}

		return true;
	}

	public void StopInput()
	{
		if(!isEditing)
		{
			return;
		}
		isEditing = false;
		Restrict();
		// An emptied field shows the default text again.
		if(string.IsNullOrEmpty(inputText))
		{
			inputText = defaultText;
		}
		RaiseUpdateEvent();

		// Clearing the reference stops Update from reading the finished keyboard's done flag on
		// later frames.
		keyboard = null;
	}

    private void HandleInputInputAction (InputElement element, InputElement.InputAction action, IInput input)
    {
       // Every input on this element records the camera's input handler, so that a later press
       // anywhere ends editing.
       cameraInput = input.GetInputCamera();
        if (action == InputElement.InputAction.DOWN)
        {
            // Only a press that counts as a click starts editing.
            if (input.IsConsideredClick())
            {
                StartInput();
            }
        }
        else if (action == InputElement.InputAction.OUT)
        {
            StopInput();
        }
    }

    void OnDisable()
    {
        cameraInput = null;
        input.inputAction -= HandleInputInputAction;
    }
}
