// Stand-in for Prime31's GoogleIABManager: the billing events the game listens to.
using System;
using System.Collections.Generic;

public static class GoogleIABManager
{
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;

    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string> purchaseFailedEvent;

    internal static void onPurchaseSucceeded(GooglePurchase p)
    {
        if (purchaseSucceededEvent != null) purchaseSucceededEvent(p);
    }

    internal static void onPurchaseFailed(string error)
    {
        if (purchaseFailedEvent != null) purchaseFailedEvent(error);
    }

    internal static void onQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus);
    }
}
