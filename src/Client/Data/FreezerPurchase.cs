/*
 * Records one purchase with its id, date added, kind and amount, converted to and from JSON under
 * id, dA, t and a.
 */
using System;

namespace Client.Data
{

public class FreezerPurchase : IJSONEncodable
{
	public enum Type {
		Crystal,
		Ally
	}

	public string id = string.Empty;
	public MongoDate dateAdded = new MongoDate();
	public Type type;
	public int amount;
	
	public FreezerPurchase() {

	}

	public virtual void PopulateFromJSON(JSONWrapper json) {
		json.Get("id", ref id);
		json.Get("dA", ref dateAdded);
		// Crystal is the default passed for when t gives no value; the kind is written as its enum
		// name so this read can parse it back.
		this.type = json.GetEnum<Type>("t", Type.Crystal);
		json.Get("a", ref this.amount);
	}

	public virtual string ConvertToJSON() {
		JSONWrapper json = new JSONWrapper();
		json.Put("id", this.id);
		json.Put("dA", this.dateAdded);
		json.Put("t", this.type.ToString());
		json.Put("a", this.amount);
		return json.ConvertToJSON();
	}
}
}
