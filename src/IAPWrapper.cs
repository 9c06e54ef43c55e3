/*
 * A base store wrapper whose defaults all report failure: startIAP signals false, purchases and
 * restores fail, the price is -1 and purchasing is unavailable. Subclasses override these and
 * report outcomes through the protected helpers. Each helper invokes its callback and then clears
 * both callbacks, so callers must set them again before every purchase. MIAPProduct holds a store
 * id and a consumable flag.
 */
using System.Collections.Generic;
using Ellavex;


public class MIAPProduct
{
    public string storeID = System.String.Empty;
    public bool   consumable = true;

    public MIAPProduct(string storeID, bool consumable)
    {
        this.storeID = storeID;
        this.consumable = consumable;
    }
}

public class IAPWrapper {

    /// <summary>
    /// Filled only by defineIAP.
    /// </summary>
    public List<MIAPProduct> mightyDefinedProducts = new List<MIAPProduct>();

    //must be set if you are to fire purchase completion (consumable, durable, weekly)
    public System.Action<bool> iapInitCompleted = null;
    public System.Action<string> purchaseSuccess = null;
    public System.Action<string> purchaseFail = null;
	
    public bool transactionsAreRestoring;
    
    public void defineIAP(string iapType, string itemID)
    {
        bool isConsumable = false;
        
        if(SystemHelper.stringsMatch(iapType, "consumable"))
        {
            isConsumable = true;
        }
        
        // The id is lowercased; any type that does not match "consumable" is recorded as durable.
        // Repeated definitions add duplicate entries.
        mightyDefinedProducts.Add(new MIAPProduct(itemID.ToLower(), isConsumable));
    }
    
	//mandatory implementation
    public virtual void startIAP()
    {
        if (iapInitCompleted != null)
            iapInitCompleted (false);
    }

    //bad implementation - if somehow this gets invoked we will just return failure, probably due to timing issues.
    public virtual void startPurchase(string itemID)
    {
        purchaseFailureInBiller (itemID);
    }
	
	//mandatory for apple store IAP
    public virtual void restorePurchases(System.Action success, System.Action fail)
    {
        if (fail != null)
            fail ();
    }

    public virtual string localizedPriceString(string itemID)
    {
        // The localized "error" string stands in for a price.
        return LocalizationController.stringForKey ("error");
    }

    public virtual decimal localizedPrice(string itemID)
    {
        return -1;
    }
    
    public virtual bool canMakePurchase()
    {
        return false;
    }

    protected void purchaseFailureInBiller(string context)
    {
        MDebug.Log("[IAPWrapper] Purchase failure");
        if (purchaseFail != null)
            purchaseFail (context);
        // Both callbacks are cleared, even when neither was set, so a stale callback never fires
        // for a later purchase.
        purchaseFail = null;
        purchaseSuccess = null;
    }

    protected void purchaseSuccessInBiller(string context)
    {
        MDebug.Log("[IAPWrapper] Purchase success");
        if (purchaseSuccess != null)
            purchaseSuccess (context);
        
        purchaseFail = null;
        purchaseSuccess = null;
    }
}
