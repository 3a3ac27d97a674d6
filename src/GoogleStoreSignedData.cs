/// <summary>
/// Holds the fields of a decoded Google receipt and copies them to and from JSON, each under its
/// own field name; GoogleStorePurchase builds one from its signedData and reads orderId and
/// productId from it.
/// </summary>
public class GoogleStoreSignedData : IJSONEncodable, IJSONEntity
{
	public const int STATE_PURCHASED = 0;
	public const int STATE_CANCELLED = 1;
	public const int STATE_REFUNDED = 2;
	public const int STATE_EXPIRED = 3;

	public string notificationId;
	public string orderId;
	public string packageName;
	public string productId;
	/// <summary>
	/// A long, so values beyond the int range are kept.
	/// </summary>
	public long purchaseTime;
	/// <summary>
	/// A plain int from the JSON; the STATE_ constants name the values 0 to 3.
	/// </summary>
	public int purchaseState;
	public string developerPayload;
	public string purchaseToken;

	public GoogleStoreSignedData()
	{

	}

	public void PopulateFromJSON( JSONWrapper json )
	{
		json.Get("notificationId", ref notificationId);
		json.Get("orderId", ref orderId);
		json.Get("packageName", ref packageName);
		json.Get("productId", ref productId);
		json.Get("purchaseTime", ref purchaseTime);
		json.Get("purchaseState", ref purchaseState);
		json.Get("developerPayload", ref developerPayload);
		json.Get("purchaseToken", ref purchaseToken);
	}

	public string ConvertToJSON()
	{
		var json = new JSONWrapper();
		json.Put("notificationId", notificationId);
		json.Put("orderId", orderId);
		json.Put("packageName", packageName);
		json.Put("productId", productId);
		json.Put("purchaseTime", purchaseTime);
		json.Put("purchaseState", purchaseState);
		json.Put("developerPayload", developerPayload);
		json.Put("purchaseToken", purchaseToken);
		return json.ToString();
	}
}
