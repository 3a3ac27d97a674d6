/// <summary>
/// Describes a store purchase that can be encoded to and filled from JSON, exposes its product and
/// raw receipt, and accepts a receipt validation response.
/// </summary>
public interface StorePurchase : IJSONEncodable, IJSONEntity
{
    StoreProduct product
    {
        get;
    }

    string rawReceipt
    {
        get;
    }

    string GenerateUniqueHash();

    bool isValid
    {
        get;
    }

    void SetReceiptValidationReponse(JSONWrapper json, bool forceSuccess);
}
