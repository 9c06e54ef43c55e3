/*
 * A store wrapper that sells items for in-game coins instead of real money. The constructor
 * registers defineItem for both item-definition commands, filling a static price table.
 * startPurchase looks up the prefixed id on the next frame, debits the wallet when the balance is
 * enough, and reports the result through the base class helpers. startIAP reports success
 * immediately.
 */
using System.Collections.Generic;
using Ellavex;

public class CoinIAPWrapper : IAPWrapper
{
    const string idPrefix = "shooty_";
    /// <summary>
    /// Static, so it is shared by every instance; redefining an id overwrites its price.
    /// </summary>
    static Dictionary<string, int> coinPrices = new Dictionary<string, int>();

    public CoinIAPWrapper()
    {
        MDebug.Log("[CoinIAPWrapper] Registering functions...");
        CommandDispatch.dispatcher.registerFunction("defineDurableItem", defineItem);
        CommandDispatch.dispatcher.registerFunction("defineConsumableItem", defineItem);
    }

    static void defineItem(Command command)
    {
        List<string> args = command.slicedArgList(1);
        // args[0] is the key and args[8] the coin price. int.Parse throws on non-integer text.
        coinPrices[args[0]] = int.Parse(args[8]);
    }

    public override void startIAP()
    {
        if (iapInitCompleted != null)
            iapInitCompleted (true);
    }

    public override void startPurchase (string itemID)
    {
        AnimationHelper.playOnNextFrame(GameController.instance, () =>
        {
            // Callers pass the bare id; stored keys carry the prefix, so "pack" is looked up as
            // "shooty_pack".
            string prefixedIapId = idPrefix + itemID;
            if (!coinPrices.ContainsKey(prefixedIapId))
            {
                purchaseFailureInBiller(itemID);
                return;
            }

            var priceInCoins = coinPrices[prefixedIapId];
            // An equal balance is enough: a wallet of 100 and a price of 100 leave 0 and succeed.
            if (EconomyController.instance.playerWalletAmount >= priceInCoins)
            {
                EconomyController.incrementWallet(-priceInCoins);
                purchaseSuccessInBiller(itemID);
            }
            else
            {
                purchaseFailureInBiller(itemID);
            }
        });
    }

    public override decimal localizedPrice (string itemID)
    {
        string prefixedIapId = idPrefix + itemID;
        if (!coinPrices.ContainsKey(prefixedIapId))
            return -1;
        return coinPrices[prefixedIapId];
    }

    public override string localizedPriceString(string itemID)
    {
        return localizedPrice(itemID) + " ¢";
    }

    public override bool canMakePurchase()
    {
        return true;
    }
}
