/*
 * Runs a boost offer panel: when it moves in, it picks an item, a price and a payment type, then
 * shows the matching buttons and the item's spinning head image. The first time it is shown for a
 * player, it offers item_double_guns at price 0 and saves a flag so this happens once. After that,
 * loot tables choose the item and whether it is paid with coins or ads. The itemID and price
 * fields set by panelWillMoveIn are what getBoostWithCoins and videoAdDidComplete later spend and
 * unlock, so the panel must move in before either runs.
 */
using UnityEngine;
using Ellavex;
using System;
using UnityEngine.UI;

public class BoostBannerController : MonoBehaviour
{

    public RawImage displayImage;
    public Text priceLabel;
    public Text titleLabel;

    public GameObject adButton;
    public GameObject adButtonGrey;
    public GameObject coinButton;

    public string lootTableOfferType = "post_game_boost_offer_type";
    public string chunkedLootTableBoostItem = "quest_gift_boost_item";
    public string freeBoostLocString = "BOOST_FREE_DOUBLE_GUNS";

    int price;

    string itemID;

    HeadDisplayRenderer theHeadDisplay;

    public void panelWillMoveIn()
    {
        // All three buttons start hidden; setupOffer then turns on only the ones that fit the
        // offer type.
        adButton.SetActive(false);
        coinButton.SetActive(false);
        adButtonGrey.SetActive(false);

        //ads fix
        var hasBeenFreeBoost = EconomyController.playerStringForKey("player_has_had_free_boost");
        var boolForGiving = hasBeenFreeBoost.parseBool();
        // A missing or false flag means this player has not had the free boost yet.
        if (!boolForGiving)
        {
            //make fake item id
            price = 0;
            itemID = "item_double_guns";
            var theMessage = LocalizationController.stringForKey(freeBoostLocString);
            var weapName = LocalizationController.stringForKey(itemID);
            if (freeBoostLocString != null)
            {
                theMessage = theMessage.Replace("<1>", weapName);
            }
            // Coins path with price 0: any wallet of 0 or more passes the money check in
            // setupOffer.
            setupOffer("coins");
            // Saved right away, so a later panelWillMoveIn takes the loot-table path even if the
            // free boost is never claimed.
            EconomyController.setPlayerStringForKey("player_has_had_free_boost", "YES");
            return;
        }
        int max = 1;
        string idForPostGameBoost = LootDropTableController.instance.dropChunkedLoot(chunkedLootTableBoostItem, max);
        var offerType = LootDropTableController.instance.dropLoot(lootTableOfferType);
        // On PC the loot-table offer type is replaced, so the ad path is never offered there.
        if (EnvironmentController.isPCversion())
        {
            offerType = "coins";
        }
        price = SpecialCharacterController.instance.costForItem(idForPostGameBoost);
        itemID = idForPostGameBoost;
        setupOffer(offerType);
    }

    public void getBoostWithCoins()
    {
        MDebug.Log("BUY!");
        // Takes price, the value stored by the last panelWillMoveIn, from the wallet; for the free
        // boost this is 0.
        EconomyController.incrementWallet(-price);
        SegmentController.setPlayerInSegment(PlayerSegment.boostRenterCoins);
        SegmentController.rentedBoostWithCoins();
        EconomyController.incrementBoostsActivated();
        EconomyController.incrementBoostsPurchasedPerSession();
        // The unlock is sent as a notification carrying itemID, so the listener decides what the
        // boost does.
        NotificationServer.instance.postNotification("BoostShouldUnlockNotification", itemID);

        PrizeController coinMachine = PrizeController.coinMachine;
        if (coinMachine != null)
            coinMachine.startExplosionParticles();
    }

    public void getBoostWithAds()
    {
        // The ad result comes back through videoAdDidComplete rather than being returned here.
        GameController.instance.showVideoAd(this.videoAdDidComplete);
    }

    public void videoAdDidComplete(int currencyEarned)
    {
        if (EnvironmentController.boolForKey("autoplay is active"))
        {
            GameController.instance.menuController.hidePanelWithName("PregameLoadScreen");
        }

        GameController.instance.menuController.hidePanelWithName("darkDropAds");

        MDebug.Log("DID SHOW AD, AND IT WAS GOOD? " + currencyEarned);
        NotificationServer.instance.postNotification("VideoAdWasCompletedNotification");
        // Only a positive amount counts as a finished ad; at 0 or below the ad panels are still
        // hidden, but no boost is unlocked and no counters change.
        if (currencyEarned > 0)
        {
            SegmentController.setPlayerInSegment(PlayerSegment.boostAdsWatcher);
            SegmentController.watchedBoostAd();
            EconomyController.incrementAdsPerSession();
            EconomyController.incrementBoostsWithAdsPerSession();
            EconomyController.incrementBoostsActivated();
            NotificationServer.instance.postNotification("BoostShouldUnlockNotification", itemID);

            PrizeController coinMachine = PrizeController.coinMachine;
            if (coinMachine != null)
                coinMachine.startExplosionParticles();
        }
    }

    void setupOffer(string rewardType)
    {
        titleLabel.text = LocalizationController.stringForKey(itemID);
        // Looks up the scene's head renderer each time, because chooseHeadToOffer needs it to load
        // the item's model.
        theHeadDisplay = GameObject.FindObjectOfType<HeadDisplayRenderer>();
        //figure out spare head
        if (!chooseHeadToOffer(theHeadDisplay, itemID))
        {
            displayImage.enabled = false;
            MDebug.LogError("hey uh, for some reason we're not working");
            // If the item can't be shown, the panel does not move in at all.
            gameObject.GetComponent<PanelMover>().cancelMoveIn();
            return;
        }
        loadCharacterImage(theHeadDisplay);
        if (rewardType == "ads")
        {

            adButton.SetActive(true);

            // The button stays active and the grey version is shown with it, and the panel's
            // move-in is cancelled.
            if (!AdNetworkController.instance.isVideoAvailable())
            {
                adButtonGrey.SetActive(true);
                var mover = GetComponent<PanelMover>();
                mover.cancelMoveIn();
            }
        }
        else if (rewardType == "coins")
        {
            //make sure the purchase button is valid
            coinButton.GetComponentInChildren<UnityEngine.UI.Button>(true).interactable = true;
            // A negative price also counts as not affordable. Example: wallet 40, price 50 gives
            // true.
            bool doesNotHaveEnoughMoney = EconomyController.playerWallet() < price || price < 0;
            if (doesNotHaveEnoughMoney)
            {
                if (EnvironmentController.isPCversion())
                {
                    coinButton.GetComponentInChildren<UnityEngine.UI.Button>(true).interactable = false;
                }
                else
                {
                    // Off PC, an unaffordable coin offer becomes an ad offer; the price label and
                    // coin button stay hidden.
                    adButton.SetActive(true);
                    return;
                }
            }
            //cost
            priceLabel.enabled = true;
            priceLabel.text = price.ToString();
            coinButton.SetActive(true);
        }
    }
    /// <summary>
    /// Does nothing when no renderer was found, so the image keeps its current state.
    /// </summary>
    public void loadCharacterImage(HeadDisplayRenderer headRenderer)
    {
        if (headRenderer == null)
            return;
        displayImage.enabled = true;
        displayImage.texture = headRenderer.headSpinTexture;
        MDebug.LogBlue("hey we loaded the image?");
    }
    public bool chooseHeadToOffer(HeadDisplayRenderer headRenderer, string itemID)
    {
        // The head is activated before loadupItem, and the bool from loadupItem decides whether
        // setupOffer goes on.
        headRenderer.activateHead(true);
        if (headRenderer.loadupItem(itemID))
        {
            return true;
        }
        return false;
    }
}
