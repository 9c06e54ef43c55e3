// The main scene's store and offer parts: purchase and restore outcome panels, the shortfall panels that open the
// shops, and the game-over offer banners (named as the gameover_offers bag in Resources/bootstrap.txt names them).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static partial class ScenePanels
    {
        static void Store(GameController gc, MenuController menu, CharacterSelectionController carousel)
        {
            Outcome("PurchaseErrorPanel", "PURCHASE_ERROR", "darkDrop");
            Outcome("PurchaseTicketsErrorPanel", "PURCHASE_ERROR", "darkDropTickets");
            Outcome("RestoreErrorPanel", "RESTORE_ERROR", "darkDrop");
            Outcome("RestoreSuccessPanel", "RESTORE_SUCCESS", "darkDrop");
            Outcome("AdRemovalConfirmPanel", "ADS_REMOVED", "darkDropTickets");
            // The support code's answer, the support data's, and the share's and save's failures (the code's "error" key).
            Outcome("RedeemSuccessPanel", "REDEEM_SUCCESS", "darkDrop");
            Outcome("RedeemAlreadyClaimed", "REDEEM_CLAIMED", "darkDrop");
            Outcome("RedeemErrorPanel", "error", "darkDrop");
            Outcome("SupportDataSentPanel", "SUPPORT_DATA_SENT", "darkDrop");
            Outcome("SupportDataErrorPanel", "error", "darkDrop");
            // A failed send closes the support panel too, as a sent one does (SendSupportDataPanel's own hider).
            P("SupportDataErrorPanel").GetComponent<ErrorPanelHider>().panelsToHide = new[] { "SupportDataErrorPanel", "SupportDataPanel", "supportDarkDrop", "darkDrop" };
            Kit.Localized(P("ShareErrorPanel").transform, "Title", "error");
            B(P("ShareErrorPanel"), "dismiss button", menu.hideShareFailPanel, "CLOSE");
            Outcome("ShareSpaceErrorPanel", "error", "darkDrop");
            Outcome("SaveSpaceErrorPanel", "error", "darkDrop");

            // The shops' own back buttons (Show looks for a BackButton inside the shop).
            B(P("CoinShop"), "CoinShopBackButton", () => coinShop.Hide(), "BACK").gameObject.AddComponent<BackButton>();

            // Short of coins or tickets: the panel leads to the shop.
            var coinsShort = Shortfall("NotEnoughCoinsPanel", false);
            Shortfall("NotEnoughTicketsPanel", true);
            if (gc.prizes != null) gc.prizes.currencyErrorPanel = coinsShort;
            var items = Object.FindObjectOfType<SlotItemController>();
            if (items != null) items.currencyErrorPanel = coinsShort;
            // The boosts' blank models, which the boost banner's picture loads by item id.
            if (items != null && items.geometryPrefabs == null)
            {
                items.geometryPrefabs = ScriptableObject.CreateInstance<ListOfPrefabs>();
                foreach (string id in ScenePrefabs.Data.Items) items.geometryPrefabs.prefabs.Add(Kit.Go(id, prefabs));
            }

            // The game-over video banner: the offer, then the "earned" message in the same spot.
            var earn = P("GameOverEarnCoins");
            var banner = earn.gameObject.AddComponent<EarnCoinsBannerController>();
            var earnButton = earn.transform.Find("EarnCoinsButton");
            banner.startPanel = (RectTransform)earnButton;
            banner.coinAmountText = Kit.Label(earnButton, "Amount");
            banner.endPanel = (RectTransform)Kit.Ui("Earned", earn.transform).transform;
            banner.label = Kit.Label(banner.endPanel, "EarnedText");
            earnButton.GetComponent<Button>().onClick.AddListener(banner.earnCoinsButtonWasPressed);

            Offers(menu, carousel);
            storeBoot = Kit.Make<PanelBootstrap>("StoreBootstrap", canvas).gameObject;
            storeBoot.GetComponent<PanelBootstrap>().boot = () =>
            {
                coinShop.bootstrap();
                ticketShop.bootstrap();
                // Each row's button is named by its SKU, so that `click` reaches every row.
                foreach (ShopEntry entry in canvas.GetComponentsInChildren<ShopEntry>(true)) entry.button.name = entry.sku.name;
                foreach (OfferPanel offer in offers) offer.bootstrap();
            };
        }

        public static GameObject storeBoot;

        static void Outcome(string name, string key, string backdrop)
        {
            var p = P(name);
            Kit.Localized(p.transform, "Title", key);
            if (p.GetComponent<ErrorPanelHider>() != null) return;
            var hider = p.gameObject.AddComponent<ErrorPanelHider>();
            hider.panelsToHide = new[] { name, backdrop };
            B(p, "dismiss button", hider.hidePanel, "CLOSE");
        }

        static NotEnoughCurrencyPanel Shortfall(string name, bool tickets)
        {
            var p = P(name);
            var shortfall = p.gameObject.AddComponent<NotEnoughCurrencyPanel>();
            shortfall.text = Kit.Localized(p.transform, "Title", tickets ? "NOT_ENOUGH_TICKETS" : "NOT_ENOUGH_COINS");
            shortfall.coinsLocKey = "NOT_ENOUGH_COINS";
            shortfall.ticketsLocKey = "NOT_ENOUGH_TICKETS";
            shortfall.panelsToHide = new[] { name };
            shortfall.isGoldenTickets = tickets;
            B(p, "GetMoreButton", shortfall.checkPurchasableCurrency, tickets ? "TICKET_SHOP" : "COIN_SHOP");
            B(p, "dismiss button", shortfall.hidePanel, "NO_THANKS");
            return shortfall;
        }

        // Each banner is a panel carrying its OfferPanel; its button tells the offer, then does the banner's job.
        static void Offers(MenuController menu, CharacterSelectionController carousel)
        {
            Offer<TutorialOffers>("TutorialOffers", null, null);
            var harder = Offer<HarderDifficultyOffer>("HarderDifficultyOffer", "HarderDifficultyButton", "DIFFICULTY");
            harder.difficultyOfferText = Kit.Label(harder.transform, "OfferText");
            harder.locKey = "HARDER_DIFFICULTY_OFFER";
            Offer<LatestThingOffer>("LatestThingOffer", "LatestThingButton", "YES", menu.charmingKeepButtonPressed);
            var pack = Offer<PilotPackOffer>("PilotPackOffer", null, null);
            pack.panel = pack.gameObject.AddComponent<PilotPackOfferPanel>();
            pack.panel.packNameLabel = Kit.Label(pack.transform, "PackName");
            pack.panel.priceLabel = Kit.Label(pack.transform, "Price");
            pack.orderedBannerButtons = new Selectable[] { B(P("PilotPackOffer"), "BuyPackButton", pack.panel.buyPackWasPressed, "PILOTS") };
            Offer<RateUsOffer>("RateUsOffer", "RateUsButton", "RATE_US", menu.rateUsOnAppStoreWasPressed);
            var ads = Offer<RemoveAdsOffer>("GameOverRemoveAds", "RemoveAdsButton", "REMOVE_ADS");
            ads.priceLabel = Kit.Label(ads.transform, "Price");
            Offer<SecretUnlockOffer>("SecretUnlockOffer", "SecretUnlockButton", "SECRET_CHARACTER_DESCRIPTION");
            Offer<ShowShootButton>("ShowShootButton", "FireModeButton", "BUTTON_FIRES_MAIN_GUN_MENU_ITEM");
            var starter = Offer<StarterPackOffer>("StarterPackOffer", "BuyStarterPackButton", "itempack_starter_01",
                () => carousel.purchasePackFromBanner("itempack_starter_01"));
            starter.gameObject.AddComponent<StarterPackPanel>();
            starter.orderedBannerButtons = starter.GetComponentsInChildren<Selectable>(true);
            Offer<TryCharacterOffer>("TryCharacterOffer", null, null);
            for (int i = 0; i < 3; i++)
                B(P("GameOverBuyTheTry_" + i), "BuyTheTryButton",
                    () => carousel.purchaseFromUnlockBanner(EconomyController.playerStringForKey("currentTryCharacterKey")), "TRY_PILOT");
            Offer<WinPrizeOffer>("WinPrizeOffer", "WinPrizeButton", "WIN_A_PRIZE", menu.winAPrizeButtonWasPressed);
            // The boost rental: a plain offer that only the gameover_offers bag brings up.
            var boostPanel = P("BoostBanner");
            var boost = boostPanel.gameObject.AddComponent<BoostBannerController>();
            var boostOffer = boostPanel.gameObject.AddComponent<OfferPanel>();
            boostOffer.panelsToShow.Add(boostPanel);
            offers.Add(boostOffer);
            boost.titleLabel = Kit.Label(boostPanel.transform, "Title");
            boost.displayImage = Kit.MakeUi<RawImage>("Picture", boostPanel.transform);
            boost.coinButton = B(boostPanel, "BoostCoinButton", () => { boost.getBoostWithCoins(); GameController.instance.hidePanelWithName("BoostBanner"); }).gameObject;
            boost.priceLabel = Kit.Label(boost.coinButton.transform, "Price");
            boost.adButton = B(boostPanel, "BoostAdButton", () => { boost.getBoostWithAds(); GameController.instance.hidePanelWithName("BoostBanner"); }, "EARN_COINS").gameObject;
            var grey = B(boostPanel, "BoostAdButtonGrey", null, "EARN_COINS");
            grey.interactable = false;
            boost.adButtonGrey = grey.gameObject;
            var gift = Offer<FreeGiftOffer>("FreeGiftOffer", "FreeGiftButton", "FREE_GIFT", menu.showFreeGift);
            // While no gift is due the banner is the gift timer: the time to the next gift, and no button.
            var giftTimer = gift.gameObject.AddComponent<FreeGiftTimer>();
            giftTimer.giftButton = gift.transform.Find("FreeGiftButton").gameObject;
            giftTimer.timer = Kit.Ui("GiftTimer", gift.transform);
            Kit.Localized(giftTimer.timer.transform, "Title", "FREE_GIFT");
            giftTimer.timeLabel = Kit.Label(giftTimer.timer.transform, "TimeToGift");
        }

        // Each banner an offer lays out (GameController.showPanelWithName with a slot), once built: its content moves to
        // the slot's height, while the panel itself slides in and out.
        static void Slots()
        {
            var banners = new System.Collections.Generic.List<PanelMover> { P("GameOverBuyTheTry_0"), P("GameOverBuyTheTry_1"), P("GameOverBuyTheTry_2") };
            banners.AddRange(new[] { P("GameOverEarnCoins"), P("MysteryBoxBanner") });   // the tutorial banners (config uiTutorialFlow)
            foreach (OfferPanel offer in offers) if (offer.transform.childCount > 0) banners.Add(offer.GetComponent<PanelMover>());
            foreach (PanelMover panel in banners) Slot(panel);
        }

        static void Slot(PanelMover panel)
        {
            var slot = panel.gameObject.AddComponent<BannerSlot>();
            slot.banner = Kit.Ui("Banner", panel.transform).transform;
            var content = new System.Collections.Generic.List<Transform>();
            foreach (Transform child in panel.transform) if (child != slot.banner) content.Add(child);
            foreach (Transform child in content) child.SetParent(slot.banner, false);
        }

        static T Offer<T>(string name, string button, string labelKey, UnityAction action = null) where T : OfferPanel
        {
            var p = P(name);
            var offer = p.gameObject.AddComponent<T>();
            offer.panelsToShow.Add(p);
            offers.Add(offer);
            if (button != null) B(p, button, () => { offer.offerButtonWasPressed(); if (action != null) action(); }, labelKey);
            return offer;
        }
    }

    // The free gift banner as it moves in: a due gift shows the button that opens it; else the time to the next gift.
    public class FreeGiftTimer : MonoBehaviour
    {
        public GameObject giftButton, timer;
        public Text timeLabel;

        void panelWillMoveIn()
        {
            bool due = EconomyController.freeGiftAvailable();
            giftButton.SetActive(due);
            timer.SetActive(!due);
            timeLabel.text = EconomyController.timeToString(EconomyController.timeToNextFreeGift());
        }
    }

    // Panels stay inactive until shown and the engine sends no message to an inactive object: this relay, one of
    // GameController's bootstrapObjects, hands the bootstrap on to the shops and offers that live on panels.
    public class PanelBootstrap : MonoBehaviour
    {
        public System.Action boot;

        void bootstrap()
        {
            boot();
        }
    }
}
