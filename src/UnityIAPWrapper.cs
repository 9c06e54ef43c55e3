/*
 * Implements the game's IAPWrapper on Unity IAP. startIAP registers every product in
 * mightyDefinedProducts under a lower-cased, suffixed store ID. The IStoreListener callbacks store
 * controller and extensions, report the init result, and route purchases back through the base
 * class's biller methods. Purchases and price lookups need OnInitialized to have run first; before
 * that, productForItem returns null, so purchases fail at once and prices come from the base
 * class. Restores go through the Apple extension, and ProcessPurchase uses
 * transactionsAreRestoring to tell restores from purchases; startPurchase clears it.
 */
using System;
using UnityEngine.Purchasing;

/// <summary>
/// Biller over the engine store. Products are the defined IAPs, with iapIDSuffix appended to form
/// the store id; callbacks always get the unsuffixed id.
/// </summary>
public class UnityIAPWrapper : IAPWrapper, IStoreListener
{
    /// <summary>
    /// Appended after lower-casing: item 'Coins' with suffix '.test' becomes store ID 'coins.test'.
    /// </summary>
    public string iapIDSuffix = string.Empty;

    IStoreController controller;
    IExtensionProvider extensions;
    /// <summary>
    /// Stops a second Initialize while one is pending; either init callback clears it.
    /// </summary>
    bool initializing;

    string storeIDForItem(string itemID)
    {
        return itemID.ToLower() + iapIDSuffix;
    }

    string itemIDForStoreID(string storeID)
    {
        // Strips the suffix only when it is present, and case is not restored, so 'coins.test'
        // gives 'coins'.
        if (!string.IsNullOrEmpty(iapIDSuffix) && storeID.EndsWith(iapIDSuffix))
            return storeID.Substring(0, storeID.Length - iapIDSuffix.Length);
        return storeID;
    }

    Product productForItem(string itemID)
    {
        if (controller == null || itemID == null)
            return null;
        return controller.products.WithID(storeIDForItem(itemID));
    }

    public override void startIAP()
    {
        // If already initialized, reports success again without re-initializing. A call during
        // initialization returns silently and leaves the report to the pending callback.
        if (controller != null)
        {
            if (iapInitCompleted != null)
                iapInitCompleted(true);
            return;
        }
        if (initializing)
            return;
        initializing = true;

        MDebug.Log("[UnityIAPWrapper] Initializing store with " + mightyDefinedProducts.Count + " products");
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        for (int i = 0; i < mightyDefinedProducts.Count; i++)
        {
            MIAPProduct product = mightyDefinedProducts[i];
            // productForItem applies the same mapping to item IDs, so it finds a product only when
            // the item ID equals this storeID apart from case.
            builder.AddProduct(storeIDForItem(product.storeID), product.consumable ? ProductType.Consumable : ProductType.NonConsumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        initializing = false;
        this.controller = controller;
        this.extensions = extensions;
        MDebug.Log("[UnityIAPWrapper] Store initialized");
        if (iapInitCompleted != null)
            iapInitCompleted(true);
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        initializing = false;
        MDebug.LogWarning("[UnityIAPWrapper] Store failed to initialize: " + error);
        if (iapInitCompleted != null)
            iapInitCompleted(false);
    }

    public override void startPurchase(string itemID)
    {
        Product product = productForItem(itemID);
        // An uninitialized store, an unknown ID and an unavailable product all fail at once
        // through the base class.
        if (product == null || !product.availableToPurchase)
        {
            MDebug.LogWarning("[UnityIAPWrapper] Cannot purchase " + itemID);
            purchaseFailureInBiller(itemID);
            return;
        }
        // A new purchase leaves restore mode, so ProcessPurchase reports the result through
        // purchaseSuccessInBiller.
        transactionsAreRestoring = false;
        controller.InitiatePurchase(product);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        string itemID = itemIDForStoreID(e.purchasedProduct.definition.id);
        MDebug.Log("[UnityIAPWrapper] Purchase processed: " + itemID + (transactionsAreRestoring ? " (restore)" : ""));
        if (transactionsAreRestoring)
        {
            // Every restored item is reported, so the callback is kept rather than cleared.
            if (purchaseSuccess != null)
                purchaseSuccess(itemID);
        }
        else
        {
            purchaseSuccessInBiller(itemID);
        }
        // Complete tells Unity IAP the transaction is finished, so it is not delivered again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        // A null product reports the failure with an empty item ID.
        string itemID = product != null ? itemIDForStoreID(product.definition.id) : string.Empty;
        MDebug.LogWarning("[UnityIAPWrapper] Purchase failed: " + itemID + " (" + reason + ")");
        purchaseFailureInBiller(itemID);
    }

    public override void restorePurchases(Action success, Action fail)
    {
        // Only the Apple extension can restore here; without it, or before init, fail runs at once
        // and success never does.
        IAppleExtensions restorer = extensions != null ? extensions.GetExtension<IAppleExtensions>() : null;
        if (restorer == null)
        {
            if (fail != null)
                fail();
            return;
        }
        // Restored products arrive through ProcessPurchase; this callback only reports whether the
        // restore as a whole succeeded.
        restorer.RestoreTransactions((bool ok) =>
        {
            MDebug.Log("[UnityIAPWrapper] Restore finished: " + ok);
            if (ok)
            {
                if (success != null)
                    success();
            }
            else if (fail != null)
            {
                fail();
            }
        });
    }

    public override string localizedPriceString(string itemID)
    {
        Product product = productForItem(itemID);
        // Falls back to the base class's value when the store is not initialized or has no such
        // product.
        return product != null ? product.metadata.localizedPriceString : base.localizedPriceString(itemID);
    }

    public override decimal localizedPrice(string itemID)
    {
        Product product = productForItem(itemID);
        return product != null ? product.metadata.localizedPrice : base.localizedPrice(itemID);
    }

    /// <summary>
    /// Becomes true only after OnInitialized; a failed init leaves it false. Product availability
    /// is not checked here.
    /// </summary>
    public override bool canMakePurchase()
    {
        return controller != null;
    }
}
