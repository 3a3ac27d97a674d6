/*
 * Wraps a Google purchase as a signed receipt string, its signature and a locally kept validity
 * flag. The receipt is parsed from signedData on every access, and its orderId and productId give
 * the duplicate key and the catalog product. rawReceipt is what gets sent for external validation,
 * and SetReceiptValidationReponse writes the outcome into the flag that isValid reads.
 */
using UnityEngine;
using System;

public class GoogleStorePurchase : IJSONEncodable, IJSONEntity, StorePurchase
{
	bool valid = false;
	public string signedData;
	public string signature;

	public GoogleStorePurchase()
	{

	}

	public GoogleStoreSignedData receipt
	{
		get {
			if( signedData == null )
				return null;

			var json = new GoogleStoreSignedData();
			// Escaped quotes (a backslash then a quote) become plain quotes first, so a receipt
			// string holding escaped quotes parses as ordinary JSON.
			json.PopulateFromJSON( new JSONWrapper( signedData.Replace( "\\\"", "\"" ) ) );
			return json;
		}
	}

	public bool isValid {
		get {
			// Needs both a parseable receipt and a positive flag, so a new purchase stays invalid
			// until SetReceiptValidationReponse runs.
			return receipt != null && valid;
		}
	}
	
	public string GenerateUniqueHash()
	{
		return receipt.orderId;
	}

	public StoreProduct product {
		get {
			return StoreManager.instance.GetProduct( receipt.productId );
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
		var result = new GoogleStorePurchase();
		if( json.Get<GoogleStorePurchase>( "result", ref result ) )
		{
			// result.valid is the "valid" field of the response's result object; forceSuccess
			// overrides it, and with no "result" key and no forceSuccess the flag ends false.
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
		// The flag is saved too, so the outcome survives a round trip through the validation
		// cache.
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
		return string.Format( "[GoogleStorePurchase: isValid={0}, product={1}]", isValid, product.id );
	}
}
