/*
 * Reads a promotion's kind, message, url and button state from JSON; nothing here writes it back
 * out.
 */
using System;

public class Promo : IJSONEntity  {
	public enum Type {
		None,
		DPC
	}

	public Promo.Type type;

	public string message = string.Empty;

	public string url = string.Empty;

	public int button_state = 0;
	
	public Promo() {
	}
	
	public virtual void PopulateFromJSON(JSONWrapper json) {
		json.Get("b", ref this.button_state);
		// None when t is missing.
		this.type = json.GetEnum<Promo.Type>("t", Type.None);
		json.Get("m", ref this.message);
		json.Get("u", ref this.url);
	}
}
