/// <summary>
/// Lists three store product types. NONCONSUMABLE is zero, so it is the default.
/// </summary>
public enum StoreProductType
{
    NONCONSUMABLE,
    CONSUMABLE,
    SUBSCRIPTION
}
