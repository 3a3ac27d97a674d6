/*
 * Describes a window action: its type, scene, window, parameters and history flag.
 */
using UnityEngine;

public class WindowAction
{
	public WindowActionType type;
	public string scene;
	public Window2 window;
	public Window2Params parameters;
    public bool isAddToHistory = true;
}
