/*
 * Handles purchases made through a browser page. The static MakePurchase asks
 * StoreManager.instance to accept the product id and, only if it does, calls the page's purchase
 * function with the product URL and request id. The instance keeps at most one pending product;
 * JSCallBack turns the page's JSON into a FacebookStorePurchase, raises success or failure, clears
 * the pending product and logs back to the page.
 */
using UnityEngine;

/**
 * Looks for the following
 *
 * product_id
 * payment_id
 * amount
 * currency
 * quantity
 * status
 * 
 * signed_request
 */

public class FacebookStorePurchase : IJSONEncodable, IJSONEntity, StorePurchase
{
	public string product_id;
	public string payment_id;
	public string amount;
	public string currency;
	public string quantity;
	public string status;
	public string signed_request;
	public FacebookStorePurchase()
	{
	}
	
	public string GenerateUniqueHash()
	{
		return payment_id;
	}

	/// <summary>
	/// Empty, so validation responses change nothing; validity comes only from status.
	/// </summary>
	public void SetReceiptValidationReponse( JSONWrapper json, bool forceSuccess )
	{
	}

	public StoreProduct product {
		get {
			return StoreManager.instance.GetProduct( product_id );
		}
	}

	public string rawReceipt {
		get {
			return signed_request;
		}
	}

	public bool isValid {
		get {
			// Any non-empty status other than "failed" counts, e.g. "completed" is valid while
			// null or "" is not.
			return !string.IsNullOrEmpty( status ) && status != "failed";
		}
	}

	public void PopulateFromJSON( JSONWrapper json )
	{
		json.Get( "product_id", ref product_id );
		json.Get( "payment_id", ref payment_id );
		json.Get( "amount", ref amount );
		json.Get( "currency", ref currency );
		json.Get( "quantity", ref quantity );
		json.Get( "status", ref status );
		json.Get( "signed_request", ref signed_request );
	}

	public string ConvertToJSON()
	{
		var json = new JSONWrapper();
		json.Put( "product_id", product_id );
		json.Put( "payment_id", payment_id );
		json.Put( "amount", amount );
		json.Put( "currency", currency );
		json.Put( "quantity", quantity );
		json.Put( "status", status );
		json.Put( "signed_request", signed_request );
		return json.ToString();
	}
}

public class StoreManagerFacebook : StoreManager
{
	static JSONWrapper data = new JSONWrapper();
	public static bool MakePurchase( string product, string productURL, string requestID )
	{
		var result = StoreManager.instance.MakePurchase( product );
		if( result )
		{
			Application.ExternalCall( "FacebookMakePurchase", productURL, requestID );
		}
		return result;
	}

	StoreProduct purchasing = null;
	public override bool MakePurchase( StoreProduct product )
	{
		// A second purchase is refused until JSCallBack clears the pending one.
		if( purchasing != null )
			return false;

		purchasing = product;

		return true;
	}

	public void JSCallBack( string data )
	{
		if( purchasing == null )
		{
			Application.ExternalCall( "LogUNITYCallBack", "No purchase pending" );
			return;
		}

		var json = new JSONWrapper( data );
		var purchase = new FacebookStorePurchase();
		purchase.PopulateFromJSON( json );
		// The pending product's id replaces any product_id from the page's JSON.
		purchase.product_id = purchasing.id;
		
		if( !purchase.isValid )
			RaisePurchaseFailedEvent( purchase, "Unknown" );
		else
			RaisePurchaseSuccessEvent( purchase );

		purchasing = null;
		// Here data is the string parameter, which hides the static field of the same name, so the
		// raw callback text is logged.
		Application.ExternalCall( "LogUNITYCallBack", (data.ToString() + "<br/>" + purchase.ConvertToJSON()) );

	}
}
