/*
 * Wraps a WP8 purchase the same way as the Google one: signed data plus signature, with a validity
 * flag set from the validation response. The receipt is parsed from signedData on every access and
 * its orderId is the duplicate key, while the product comes from a separate productId field.
 */
using UnityEngine;
using System;

public class WP8StorePurchase : IJSONEncodable, IJSONEntity, StorePurchase
{
	bool valid = false;
	public string productId;
	public string signedData;
	public string signature;

	public WP8StorePurchase()
	{

	}

	public WP8StoreSignedData receipt
	{
		get {
			if( signedData == null )
				return null;
			
			var json = new WP8StoreSignedData();
			// Turns escaped quotes back into plain ones before parsing.
			json.PopulateFromJSON( new JSONWrapper( signedData.Replace( "\\\"", "\"" ) ) );
			return json;
		}
	}

	public bool isValid {
		get {
			return receipt != null && valid;
		}
	}
	
	public string GenerateUniqueHash()
	{
		// Needs signedData; with it null, receipt is null and this dereference throws.
		return receipt.orderId;
	}

	public StoreProduct product {
		get {
			// productId is neither read nor written by the JSON methods, so it has a value only
			// when assigned directly.
			return StoreManager.instance.GetProduct( productId );
		}
	}

	public string rawReceipt {
		get {
			var json = new JSONWrapper();
			json.Put( "signedData", signedData );
			json.Put( "signature", signature );
			return json.ToString();
		}
	}

	public void SetReceiptValidationReponse( JSONWrapper json, bool forceSuccess )
	{
		valid = true;
		var result = new WP8StorePurchase();
		if( json.Get<WP8StorePurchase>( "result", ref result ) )
		{
			// forceSuccess overrides the server's "valid" field; with neither, the flag ends
			// false.
			valid = forceSuccess || result.valid;
		}
		else
		{
			valid = forceSuccess || false;
		}
	}

	public string ConvertToJSON()
	{
		var json = new JSONWrapper();
		json.Put( "signedData", signedData );
		json.Put( "signature", signature );
		json.Put( "valid", valid );
		return json.ToString();
	}

	public void PopulateFromJSON( JSONWrapper json )
	{
		json.Get( "signedData", ref signedData );
		json.Get( "signature", ref signature );
		json.Get( "valid", ref valid );
	}

	public override string ToString()
	{
		return string.Format( "[WP8StorePurchase: isValid={0}, product={1}]", isValid, product.id );
	}
}
