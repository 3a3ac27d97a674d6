/*
 * Serializable action with a type and payload read from JSON; IsValid needs both non-empty, and
 * Alerts.CloseAlert runs only valid ones.
 */
using System;

[Serializable]
public class RemoteAction : IJSONEntity {
	public string type = string.Empty;
	public string payload = string.Empty;
	
	public override string ToString ()
	{
		return "[RemoteAction( type=" + type + ", payload=" + payload + ")]";
	}
	
	public bool IsValid() {
		return type.Length > 0 && payload.Length > 0;
	}

	public void PopulateFromJSON( JSONWrapper json ) {
		json.Get( "type", ref type ); 
		json.Get( "payload", ref payload ); 
	}
}
