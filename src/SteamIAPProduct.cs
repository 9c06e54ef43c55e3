/*
 * Holds a Steam product's id, consumable flag and display price, and parses that price into a
 * decimal under the current culture's currency rules.
 */
using System;
using System.Globalization;

//a container around product definitions we use in Steam
public class SteamIAPProduct
{
    public decimal localizedPrice = 0;
    public string storeID = System.String.Empty;
    public bool   consumable = true;
    public string localizedPriceString = System.String.Empty;
    
    public SteamIAPProduct(string storeID, bool consumable, string localizedPriceString)
    {
        this.storeID = storeID;
        this.consumable = consumable;
        this.localizedPriceString = localizedPriceString;

        // NumberStyles.Currency accepts the culture's currency symbol, so "$4.99" under en-US
        // gives 4.99. On failure TryParse sets the out field to 0.
        Decimal.TryParse (localizedPriceString, NumberStyles.Currency, CultureInfo.CurrentCulture.NumberFormat, out localizedPrice);
    }

    public override string ToString ()
    {
        return String.Format ("{0}, {1}, {2}", storeID, consumable, localizedPriceString);
    }
}
