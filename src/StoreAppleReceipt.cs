/// <summary>
/// Holds the fields of an Apple store receipt and copies them to and from JSON, using each field's
/// own name as its key, so ConvertToJSON output matches what PopulateFromJSON reads.
/// </summary>
public class AppleStoreReceipt : IJSONEncodable, IJSONEntity
{
	public int quantity;
	public string product_id;
	public string transaction_id;
	public string purchase_date;
	public string app_item_id;
	public string bid;
	public string bvrs;
	public AppleStoreReceipt()
	{
	}

	public void PopulateFromJSON( JSONWrapper json )
	{
		// quantity is the only numeric field; every other value stays a string.
		json.Get ("quantity", ref quantity);
		json.Get ("product_id", ref product_id);
		json.Get ("transaction_id", ref transaction_id);
		json.Get ("purchase_date", ref purchase_date);
		json.Get ("app_item_id", ref app_item_id);
		json.Get ("bid", ref bid);
		json.Get ("bvrs", ref bvrs);
	}

	public string ConvertToJSON()
	{
		var json = new JSONWrapper();
		json.Put("quantity", quantity);
		json.Put("product_id", product_id);
		json.Put("transaction_id", transaction_id);
		json.Put("purchase_date", purchase_date);
		json.Put("app_item_id", app_item_id);
		json.Put("bid", bid);
		json.Put("bvrs", bvrs);
		return json.ToString();
	}
}
