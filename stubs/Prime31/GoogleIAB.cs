// Stand-in for Prime31's Google Play billing plug-in: nothing is paid; the inventory holds only the purchases a test puts in ownedPurchases.
using System.Collections.Generic;
using Prime31;

public static class GoogleIAB
{
    // Stand-in hook: the purchases the device owns (empty: billing answers unpaid). consumeProduct removes them.
    public static readonly List<GooglePurchase> ownedPurchases = new List<GooglePurchase>();

    // The key given to init (the game passes a placeholder).
    internal static string publicKey;

    public static void init(string publicKey)
    {
        GoogleIAB.publicKey = publicKey;
    }

    // Next frame: queryInventorySucceededEvent with the owned purchases and no sku details.
    public static void queryInventory(string[] skus)
    {
        AnswerRunner.post(delegate
        {
            GoogleIABManager.onQueryInventorySucceeded(new List<GooglePurchase>(ownedPurchases), new List<GoogleSkuInfo>());
        });
    }

    // Stand-in hook: a test's own call sets it to let purchaseProduct succeed; otherwise billing answers unpaid.
    public static bool purchasesPaid = false;

    // Next frame: purchaseFailedEvent (unpaid), or, when a test set purchasesPaid, the purchase is owned and
    // purchaseSucceededEvent raised.
    public static void purchaseProduct(string sku)
    {
        AnswerRunner.post(delegate
        {
            if (!purchasesPaid)
            {
                GoogleIABManager.onPurchaseFailed("unpaid");
                return;
            }
            GooglePurchase p = new GooglePurchase { productId = sku, purchaseState = GooglePurchase.GooglePurchaseState.Purchased };
            ownedPurchases.Add(p);
            GoogleIABManager.onPurchaseSucceeded(p);
        });
    }

    public static void consumeProduct(string sku)
    {
        int i = ownedPurchases.FindIndex(p => p.productId == sku);
        if (i >= 0) ownedPurchases.RemoveAt(i);
    }
}
