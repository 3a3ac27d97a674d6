/*
 * Holds the settings for a two-button alert window: the alert itself, its title and message, and
 * each button's text, colour and click handler.
 */
using UnityEngine;

public class AlertMenuParams : Window2Params
{
    public AlertDefinition alert;

    public AlertMenu.ClickAction but1Func;
    public AlertMenu.ClickAction but2Func;

    public string but1Text = "";
    public Color but1Colour = new Color(70f / 255f, 226f / 255f, 88f / 255f);

    public string but2Text = "";
    public Color but2Colour = new Color(232f / 255f, 77f / 255f, 77f / 255f);

    public string title = "";
    public string message = "";
}
