/*
 * A base class for panels inside a Window2. Init stores the parent window, Open and Close toggle
 * the panel's GameObject, and subclasses override RefreshDisplay.
 */
using UnityEngine;

public class TabPanel : MonoBehaviour {
	public bool isOpen
    {
        get;
        private set;
    }

    protected Window2 parentWindow;

    public virtual void Init(Window2 parentWindow)
    {
        this.parentWindow = parentWindow;
    }

    public virtual void Open()
    {
        isOpen = true;
        // The display is refreshed before the object is activated, so the panel never shows stale
        // content for a frame.
        RefreshDisplay();
        gameObject.SetActive(true);
    }

    public virtual void Close()
    {
        isOpen = false;
        gameObject.SetActive(false);
    }

    public virtual void RefreshDisplay() { }
}
