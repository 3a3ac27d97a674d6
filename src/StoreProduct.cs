/// <summary>
/// Describes one catalog product: id and type plus store-supplied display and price strings, copied
/// to and from JSON under the field names. Text fields start empty so they are non-null before data
/// arrives. StoreManagerGoogle refreshes existing products by round-tripping new ones through
/// ConvertToJSON and PopulateFromJSON.
/// </summary>
public class StoreProduct : IJSONEncodable, IJSONEntity
{
	public string id;
	public StoreProductType type;
	public string title = string.Empty;
	public string description = string.Empty;
	public string price = string.Empty;
	public string price_amount_micros = string.Empty;
	public string currencySymbol = string.Empty;
	public string currencyCode = string.Empty;
	public string formattedPrice = string.Empty;

	public StoreProduct()
	{

	}

	/// <summary>
	/// A product created from an id alone is consumable.
	/// </summary>
	public StoreProduct( string id ) : this( id, StoreProductType.CONSUMABLE ) { }

	public StoreProduct( string id, StoreProductType type )
	{
		this.id = id;
		this.type = type;
	}

	public void PopulateFromJSON( JSONWrapper json )
	{
		// Logs the incoming JSON on every call.
		UnityEngine.Debug.Log( "balls -json:" + json );
		json.Get( "id", ref id );
		// The current type is passed as the default for a missing "type".
		type = json.GetEnum<StoreProductType>( "type", type );
		json.Get( "title", ref title );
		json.Get( "description", ref description );
		json.Get( "price", ref price );
		json.Get( "price_amount_micros", ref price_amount_micros );
		json.Get( "currencySymbol", ref currencySymbol );
		json.Get( "currencyCode", ref currencyCode );
		json.Get( "formattedPrice", ref formattedPrice );
	}

	public string ConvertToJSON()
	{
		var json = new JSONWrapper();
		json.Put( "id", id );
		// Written as the enum name, the form GetEnum reads back.
		json.Put( "type", type.ToString() );
		json.Put( "title", title );
		json.Put( "description", description );
		json.Put( "price", price );
		json.Put( "price_amount_micros", price_amount_micros );
		json.Put( "currencySymbol", currencySymbol );
		json.Put( "currencyCode", currencyCode );
		json.Put( "formattedPrice", formattedPrice );
		return json.ToString();
	}
}
