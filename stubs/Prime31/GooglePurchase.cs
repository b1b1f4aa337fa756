// Stand-in for Prime31's GooglePurchase and GoogleSkuInfo: a purchase in the billing inventory (a test makes one to simulate a payment).
public class GooglePurchase
{
    public enum GooglePurchaseState
    {
        Purchased,
        Refunded
    }

    public string productId;
    public GooglePurchaseState purchaseState;
}

// The stand-in's inventory carries no sku details.
public class GoogleSkuInfo
{
}
