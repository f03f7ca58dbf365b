// Stands in for the game's billing-SDK wrapper (in-app purchases, likely over Unity IAP): the store is not initialised and
// every purchase fails, unless a test sets PurchasesSucceed (or Initialized) itself. Restore flags are kept in memory.
using System;
using System.Collections.Generic;

// The fields of Unity IAP's ProductMetadata that the shop shows.
public class ProductMetadata
{
    public string localizedDescription { get; private set; }
    public string localizedPriceString { get; private set; }

    public ProductMetadata(string priceString, string description)
    {
        localizedPriceString = priceString;
        localizedDescription = description;
    }
}

public class IAPManager
{
    static IAPManager _instance;
    public static IAPManager Instance { get { return _instance ?? (_instance = new IAPManager()); } }

    // Test switches; both false by default: unpaid.
    public bool Initialized;
    public bool PurchasesSucceed;

    readonly Dictionary<string, bool> _restored = new Dictionary<string, bool>();

    public static void Reset() { _instance = null; }

    public bool HasInitialized() { return Initialized; }

    public ProductMetadata GetProductMetaData(string id) { return new ProductMetadata("", id); }

    public bool GetProductRestored(string id) { return _restored.TryGetValue(id, out bool restored) && restored; }
    public void SetProductRestored(string id, bool restored) { _restored[id] = restored; }

    public void OnPurchaseClicked(string id, Action onSuccess, Action onFail)
    {
        Action done = PurchasesSucceed ? onSuccess : onFail;
        if (done != null) done();
    }
}
