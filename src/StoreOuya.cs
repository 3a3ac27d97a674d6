/// <summary>
/// A minimal purchase type storing only product_id, which is also its duplicate key, so two buys of
/// one product match; it always reports valid, ignores validation responses and keeps no JSON
/// state.
/// </summary>
public class OuyaStorePurchase : IJSONEncodable, IJSONEntity, StorePurchase
{
	public string product_id;
	public OuyaStorePurchase()
	{
	}

	public string GenerateUniqueHash()
	{
		return product_id;
	}

	public void SetReceiptValidationReponse( JSONWrapper json, bool forceSuccess )
	{
	}

	public string rawReceipt {
		get {
			return string.Empty;
		}
	}

	public bool isValid {
		get {
			return true;
		}
	}
	
	public StoreProduct product {
		get {
			return StoreManager.instance.GetProduct( product_id );
		}
	}

	public string ConvertToJSON()
	{
		return string.Empty;
	}

	public void PopulateFromJSON( JSONWrapper json )
	{
		
	}

	public override string ToString()
	{
		return string.Format( "[OuyaStorePurchase: isValid={0}, product={1}]", isValid, product.id );
	}
}
