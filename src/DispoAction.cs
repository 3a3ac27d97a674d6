/*
 * Carries an action kind with two messages and two amounts, read and written under keys t, m1, m2,
 * a1 and a2.
 */
using System;

public class DispoAction : IJSONEncodable
{
	public enum Type {
		None,
		GiveCrystal,
		GiveGold
	}

	public Type type;
	public string message1;
	public string message2;
	public float amount1;
	public float amount2;
	
	public DispoAction()
	{
	}

	public void PopulateFromJSON(JSONWrapper json) {
		// None is the default when t is missing; both amounts are floats.
		this.type = json.GetEnum<Type>("t", Type.None);
		json.Get<string>("m1", ref this.message1);
		json.Get<string>("m2", ref this.message2);
		json.Get<float>("a1", ref this.amount1);
		json.Get<float>("a2", ref this.amount2);
	}
	
	public virtual string ConvertToJSON() {
		JSONWrapper json = new JSONWrapper();
		// The kind is written as its enum name, the form GetEnum reads back.
		json.Put("t", this.type.ToString());
		json.Put("m1", this.message1);
		json.Put("m2", this.message2);
		json.Put("a1", this.amount1);
		json.Put("a2", this.amount2);
		return json.ConvertToJSON();
	}
}
