/*
 * A button of an alert, read from JSON. It holds its label, the RemoteActions it runs, a tracking
 * item and the voidAlert flag; keys absent from the JSON keep the defaults below.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class AlertButton : IJSONEntity {

    public string text =string.Empty;
    public List<RemoteAction> actions =new List<RemoteAction>();

	public IxveroItem tracking = new IxveroItem();

	public bool voidAlert = false;

	public void PopulateFromJSON(JSONWrapper json)
	{
		json.Get("text", ref text);
		json.Get<RemoteAction>("actions",ref actions);
		json.Get<IxveroItem>("tracking", ref tracking);
		json.Get("voidAlert", ref voidAlert);
	}
}
