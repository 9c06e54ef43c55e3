using System;
using UnityEngine.Purchasing;
using Xunit;

// The store (unpaid unless the test's own call makes it pay), the shops, the game-over offers,
// videos for coins and boosts, through the host's scenes.
public class StoreTests
{
    // The game started in this process, with the store paying for this test only (the test may turn it off for a while).
    static string Paid(string dir, Func<Host.GameHost, string> play)
    {
        StandInStore.Reset();
        StandInStore.Pays = true;
        try
        {
            var game = Play.Start(dir);
            game.Run("frames 600");
            return play(game);
        }
        finally
        {
            StandInStore.Reset();
        }
    }

    static string Run(Host.GameHost game, string commands)
    {
        string output = "";
        foreach (string line in commands.Split('\n')) output += game.Run(line);
        return output;
    }


    // Restore in the options: unpaid the error panel (closed by its button), paid the success panel.
    [Fact]
    public void RestoreShowsTheErrorPanelUnpaidAndTheSuccessPanelWhenTheStorePays()
    {
        string dir = Play.PastTutorial();
        string unpaid = Play.Run(dir, "frames 600\nclick options\nframes 30\nclick RestorePurchasesButton\nframes 60\nscreen\nclick dismiss button\nframes 60\nscreen");
        int second = unpaid.LastIndexOf("[OptionsPanel]", StringComparison.Ordinal);
        Assert.Contains("text: Nothing could be restored", unpaid.Substring(0, second));
        Assert.DoesNotContain("[RestoreErrorPanel]", unpaid.Substring(second));
        Assert.DoesNotContain("[RestoreSuccessPanel]", unpaid);
        string[] screens = unpaid.Split("[Player]");
        Assert.Contains("[darkDrop]", screens[0]);   // a backdrop behind the error panel, gone with it
        Assert.DoesNotContain("[darkDrop]", screens[1]);
        Assert.Contains("[OptionsPanel]", screens[1]);

        string paid = Paid(dir, game => Run(game, "click options\nframes 30\nclick RestorePurchasesButton\nframes 60\nscreen"));
        Assert.Contains("text: Purchases restored", Play.Panel(paid, "RestoreSuccessPanel"));
        Assert.Null(Play.Panel(paid, "RestoreErrorPanel"));
    }

    // Remove ads in the options: unpaid the error panel and no unlock; paid the confirmation, the button gone
    // (the biller's boot notification and the unlock both refresh it) and the unlock kept across a restart.
    [Fact]
    public void RemoveAdsFailsUnpaidAndWhenPaidHidesTheButtonAndSavesTheUnlock()
    {
        string dir = Play.PastTutorial();
        string unpaid = Play.Run(dir, "frames 600\nclick options\nframes 30\nclick RemoveAdsButton\nframes 60\nscreen\nprefs");
        Assert.Contains("text: Purchase failed", Play.Panel(unpaid, "PurchaseTicketsErrorPanel"));
        Assert.Contains("button: RemoveAdsButton", Play.Panel(unpaid, "OptionsPanel"));
        Assert.DoesNotContain("remove_ads_iapunlocked", unpaid);

        string paid = Paid(dir, game => Run(game, "click options\nframes 30\nclick RemoveAdsButton\nframes 60\nscreen\nprefs"));
        Assert.Contains("text: Ads removed", Play.Panel(paid, "AdRemovalConfirmPanel"));
        Assert.DoesNotContain("button: RemoveAdsButton", Play.Panel(paid, "OptionsPanel"));
        Assert.Contains("\"remove_ads_iapunlocked\":\"YES\"", paid);
        Assert.Contains("\"remove_ads_iapunlocked\":\"YES\"", Play.Run(dir, "frames 600\nprefs"));
    }

    // The coin shop opens from the prize machine's shortfall panel when the wallet is short of a prize; the ticket shop
    // from the shortfall panel the golden-ticket machine shows by name. The store first declines the purchase; then the test makes it pay
    // and the player buys again.
    static string[] Shop(string dir, bool tickets)
    {
        string unpaid = null;
        string paid = Paid(dir, game =>
        {
            StandInStore.Pays = false;
            if (tickets) GameController.instance.showPanelWithName("NotEnoughTicketsPanel", 0f);
            else Run(game, "click CoinMachineButton\nframes 120\nclick BuyPrizeButton");
            string buy = "click " + (tickets ? "ticketpack_small" : "coinpack_large");
            unpaid = Run(game, "frames 30\nclick GetMoreButton\nframes 60\nscreen\n" + buy + "\nframes 120\nscreen\nprefs");
            StandInStore.Pays = true;
            return Run(game, "click dismiss button\nframes 30\n" + buy + "\nframes 120\nscreen\npause\nprefs");
        });
        return new[] { unpaid, paid };
    }

    [Fact]
    public void TheCoinShopListsItsPacksAndOnlyAPaidPurchaseFillsTheWallet()
    {
        string[] runs = Shop(Play.PastTutorial(), false);
        Assert.Contains("text: 1000", Play.Panel(runs[0], "CoinShop"));
        Assert.Contains("text: $0.99", Play.Panel(runs[0], "CoinShop"));
        Assert.Contains("text: Purchase failed", Play.Panel(runs[0], "PurchaseTicketsErrorPanel"));
        Assert.Contains("\"playerwallet\":\"0\"", runs[0]);
        Assert.Null(Play.Panel(runs[1], "PurchaseTicketsErrorPanel"));
        Assert.Contains("\"playerwallet\":\"5000\"", runs[1]);
    }

    [Fact]
    public void TheTicketShopListsItsPacksAndOnlyAPaidPurchaseAddsTickets()
    {
        string[] runs = Shop(Play.PastTutorial(), true);
        Assert.Contains("text: 10", Play.Panel(runs[0], "GoldenTicketShop"));
        Assert.Contains("text: Purchase failed", Play.Panel(runs[0], "PurchaseTicketsErrorPanel"));
        Assert.Contains("\"playergoldenticketmightycurrency\":\"\"", runs[0]);
        Assert.Null(Play.Panel(runs[1], "PurchaseTicketsErrorPanel"));
        Assert.Matches("\"playergoldenticketmightycurrency\":\"[0-9a-f]+:10\"", runs[1]);
    }

    // Rounds played to their end in this process, by a player past the game-over tutorial panels (a restart may first
    // bring up a popup, which the player dismisses).
    static string GameOver(Host.GameHost game)
    {
        game.Run("frames 600");
        EconomyController.setPlayerIntForKey("numberOfTutorialPanelsSeen", 2);
        return Run(game, "click PlayButton\nwait 40\nscreen\nclick Restart\nwait 3\nclick dismiss button\nwait 1\nclick PlayButton\nwait 40\nscreen");
    }

    // A video is there only 30 s into play, so the remove-ads banner (whose rule wants a video) first shows at the
    // second game over, with its price; its button buys through the store.
    [Fact]
    public void AfterARoundTheGameOverShowsTheOffersThatApplyAndTheRemoveAdsBannerBuysThroughTheStore()
    {
        StandInStore.Reset();
        string dir = Play.PastTutorial();
        using (var online = new StandInServer((request, body) => "ok"))   // answers the game's network check
        {
            try
            {
                var game = Play.Start(dir, "-internetCheckURL", online.Url);
                AdNetworkController.instance.resetAdTimer();   // process-wide: as in a fresh process
                string over = GameOver(game);
                string first = over.Substring(0, over.IndexOf("[Player]", StringComparison.Ordinal));
                string second = over.Substring(over.LastIndexOf("[FreeGiftOffer]", StringComparison.Ordinal));
                Assert.Contains("button: Restart", Play.Panel(first, "GameOverMenu"));
                Assert.Null(Play.Panel(first, "GameOverRemoveAds"));
                Assert.Contains("button: Restart", Play.Panel(second, "GameOverMenu"));
                Assert.Contains("text: $0.99", Play.Panel(second, "GameOverRemoveAds"));

                string unpaid = Run(game, "click RemoveAdsButton\nframes 60\nscreen");
                Assert.Contains("text: Purchase failed", Play.Panel(unpaid, "PurchaseTicketsErrorPanel"));
                Assert.Null(Play.Panel(unpaid, "GameOverRemoveAds"));   // its button took the banner down
                StandInStore.Pays = true;
                // The banner again at a later game over, once its own turns and the due free gift's have passed.
                string later = Run(game, "click dismiss button\nframes 30");
                for (int i = 0; i < 4 && Play.Panel(later, "GameOverRemoveAds") == null; i++)
                    later = Run(game, "click Restart\nwait 3\nclick dismiss button\nwait 1\nclick PlayButton\nwait 40\nscreen");
                string paid = Run(game, "click RemoveAdsButton\nframes 60\nscreen\npause\nprefs");
                Assert.Contains("text: Ads removed", Play.Panel(paid, "AdRemovalConfirmPanel"));
                Assert.Contains("\"remove_ads_iapunlocked\":\"YES\"", paid);
            }
            finally
            {
                StandInStore.Reset();
            }
        }
    }

    // A video is there 30 s into play, so after a wait in the hangar the first game over's tutorial banner offers
    // one for coins; the ad stand-in plays it, the overlay comes down, the reward bursts into the wallet and the banner
    // tells it (the tutorial step counted once).
    [Fact]
    public void EarnCoinsPlaysAVideoAndPutsTheRewardInTheWallet()
    {
        string dir = Play.PastTutorial();
        using (var online = new StandInServer((request, body) => "ok"))   // answers the game's network check
        {
            var game = Play.Start(dir, "-internetCheckURL", online.Url);
            AdNetworkController.instance.resetAdTimer();   // process-wide: as in a fresh process
            string over = Run(game, "frames 600\nwait 30\nclick PlayButton\nwait 40\nscreen");
            Assert.Contains("text: 225", Play.Panel(over, "GameOverEarnCoins"));
            string earned = Run(game, "click EarnCoinsButton\nframes 30\nscreen\nwait 5\nscreen\npause\nprefs");
            Assert.Contains("text: 225", Play.Panel(earned, "FreeGiftMoney"));
            Assert.Contains("text: You earned 225 coins!", Play.Panel(earned, "GameOverEarnCoins"));
            Assert.Null(Play.Panel(earned, "darkDropAds"));
            Assert.Contains("\"playerwallet\":\"225\"", earned);
            Assert.Contains("\"numberoftutorialpanelsseen\":\"1\"", earned);
        }
    }

    // After a round flown with a tried pilot the game over offers to buy it and opens the carousel on it; unpaid
    // the error panel shows and nothing unlocks; paid, the carousel's buy button makes the pilot the player's.
    [Fact]
    public void BuyingTheTriedPilotFailsUnpaidAndUnlocksItWhenPaid()
    {
        string paid = null, unpaid = null, over = null;
        paid = Paid(Play.PastTutorial(), game =>
        {
            StandInStore.Pays = false;
            EconomyController.setPlayerIntForKey("numberOfTutorialPanelsSeen", 2);
            EconomyController.setPlayerStringForKey("currentTryCharacterKey", "goodguy_maul_cop");
            over = Run(game, "click PlayButton\nwait 40\nscreen");
            unpaid = Run(game, "click BuyTheTryButton\nframes 90\nscreen\npause\nprefs");
            StandInStore.Pays = true;
            return Run(game, "resume\nclick dismiss button\nframes 30\nclick BuyButton\nframes 90\nscreen\npause\nprefs");
        });
        Assert.Contains("button: BuyTheTryButton", Play.Panel(over, "GameOverBuyTheTry_0"));
        Assert.Contains("text: Maul Cop", Play.Panel(unpaid, "CharacterSelectName"));
        Assert.Contains("text: Purchase failed", Play.Panel(unpaid, "PurchaseErrorPanel"));
        Assert.DoesNotContain("goodguy_maul_copunlocked", unpaid);
        Assert.Null(Play.Panel(paid, "PurchaseErrorPanel"));
        Assert.Contains("\"goodguy_maul_copunlocked\":\"YES\"", paid);
    }

    // The boost banner, as the game-over bag brings it up: the first boost is free for the coin button; the next
    // one, with an empty wallet, is offered for a video. Each is equipped for the next round.
    [Fact]
    public void TheBoostBannerGivesTheFirstBoostFreeAndTheNextForAVideo()
    {
        string dir = Play.PastTutorial();
        var game = Play.Start(dir);
        game.Run("frames 600");
        EconomyController.setPlayerIntForKey("numberOfTutorialPanelsSeen", 2);
        Run(game, "click PlayButton\nwait 40");
        GameController.instance.showPanelWithName("BoostBanner", 0f);
        string free = Run(game, "frames 30\nscreen\nclick BoostCoinButton\nframes 30\nscreen\nprefs");
        string hangar = Run(game, "click Restart\nwait 3\nclick dismiss button\nwait 1\nscreen");
        // The wallet empty (whatever the round picked up) and the network up, so a video can be offered whichever
        // offer type the banner draws (an ad offer, or coins the wallet cannot pay).
        EconomyController.incrementWallet(-EconomyController.playerWallet());
        GameController.instance.internetIsAvailable = true;
        AdNetworkController.instance.resetAdTimer();   // process-wide: as in a fresh process
        GameController.instance.showPanelWithName("BoostBanner", 0f);
        string video = Run(game, "frames 30\nscreen\nclick BoostAdButton\nwait 5\nscreen\nprefs");
        Assert.Contains("button: BoostCoinButton", Play.Panel(free, "BoostBanner"));
        Assert.Contains("text: 0", Play.Panel(free, "BoostBanner"));
        Assert.Contains("\"slot item selected\":\"item_double_guns\"", free);
        Assert.Contains("\"item_double_guns tryout start time\"", free);
        Assert.Contains("\"player_has_had_free_boost\":\"YES\"", free);
        Assert.Matches("text: 0[01]:[0-5][0-9]:[0-5][0-9]\n", Play.Panel(hangar, "FitoutMiddleButtons"));   // the hangar shows its countdown
        Assert.Contains("button: BoostAdButton", Play.Panel(video, "BoostBanner"));
        Assert.DoesNotContain("BoostCoinButton", Play.Panel(video, "BoostBanner"));
        Assert.Contains("\"playerwallet\":\"0\"", video);
        Assert.Matches("\"slot item selected\":\"item_[a-z_]+\"", video);
        // The video's own boost: the item its banner offered is equipped and counted as a boost watched for.
        string boost = System.Text.RegularExpressions.Regex.Match(video, "\"slot item selected\":\"(item_[a-z_]+)\"").Groups[1].Value;
        Assert.Contains("text: " + LocalizationController.stringForKey(boost) + "\n", Play.Panel(video, "BoostBanner"));
        Assert.Contains("\"playerboostsactivated\":\"2\"", video);
        Assert.Contains("\"playerboostwithadcount\":\"1\"", video);
        // The banner's draw (one boost, from its chunked table) can also offer Missiles.
        Assert.Contains("item_tom_cruze_missile", System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 50), _ => LootDropTableController.instance.dropChunkedLoot("quest_gift_boost_item", 1)));
    }

    // An offer whose rule is fixed by the test; it counts its resets and showings.
    public class RuleOffer : OfferPanel
    {
        public OfferPanelShowState state;
        public bool alone;
        public int resets, shown;
        public override void reset() { resets++; currentState = state; }
        public override bool mustBeAlone() { return alone; }
        public override void offerWasShown() { shown++; }
    }

    static RuleOffer Rule(OfferController offers, string name, OfferPanelShowState state, bool alone = false)
    {
        var offer = new UnityEngine.GameObject(name).AddComponent<RuleOffer>();
        offer.state = state;
        offer.alone = alone;
        offers.registerOffer(offer);
        return offer;
    }

    // The game-over offers' choice rules: a must-show offer that stands alone takes the screen; needs-to-show offers share it, three at
    // most laid out.
    [Fact]
    public void OfferChoiceRules()
    {
        Fresh.Engine();
        var controllers = new UnityEngine.GameObject("Controllers");
        var offers = controllers.AddComponent<OfferController>();
        controllers.AddComponent<LootDropTableController>();
        var menu = new UnityEngine.GameObject("Menu").AddComponent<MenuController>();
        var needs = new[] { Rule(offers, "A", OfferPanelShowState.needsToShow), Rule(offers, "B", OfferPanelShowState.needsToShow),
            Rule(offers, "C", OfferPanelShowState.needsToShow), Rule(offers, "D", OfferPanelShowState.needsToShow) };
        var optional = Rule(offers, "E", OfferPanelShowState.canShow);
        offers.calculateOffers();
        offers.showOffers(menu);
        Assert.Equal(new[] { 1, 1, 1, 0 }, Array.ConvertAll(needs, o => o.shown));
        Assert.Equal(0, optional.shown);

        var must = Rule(offers, "F", OfferPanelShowState.mustShow, true);
        offers.calculateOffers();
        offers.showOffers(menu);
        Assert.Equal(1, must.shown);
        Assert.Equal(1, needs[0].shown);
    }

    // The harder-difficulty offer on Hard wants two boss kills in a round; once shown, it rests for the next two
    // game overs however many bosses fall, as the controller resets it at each.
    [Fact]
    public void TheHarderDifficultyOfferRestsTwoGameOversAfterItShows()
    {
        var game = Play.Start(Play.PastTutorial());
        game.Run("frames 600");
        DifficultyController.instance.changeDifficulty(DifficultyLevel.Hard);
        EconomyController.instance.bossesKilledThisRound = 2;
        var offer = GameController.instance.interfacePanels.panelWithName("HarderDifficultyOffer").GetComponent<HarderDifficultyOffer>();
        var states = new System.Collections.Generic.List<OfferPanelShowState>();
        for (int i = 0; i < 4; i++)
        {
            offer.reset();
            states.Add(offer.panelShowState());
            if (offer.panelShowState() == OfferPanelShowState.needsToShow) offer.offerWasShown();
        }
        Assert.Equal(new[] { OfferPanelShowState.needsToShow, OfferPanelShowState.doNotShow, OfferPanelShowState.doNotShow, OfferPanelShowState.needsToShow }, states);
    }

    // A pack: the starter pack banner, as the game over brings it up, buys the pack; paid, its pilots are revealed
    // one after the other on the carousel and both are the player's.
    [Fact]
    public void APaidStarterPackRevealsItsPilotsOneByOneAndUnlocksThem()
    {
        string[] seen = null;
        string paid = Paid(Play.PastTutorial(), game =>
        {
            GameController.instance.showPanelWithName("StarterPackOffer", 0f);
            seen = new[] { Run(game, "frames 30\nscreen\nclick BuyStarterPackButton\nwait 1\nscreen"), Run(game, "wait 1.3\nscreen") };
            return Run(game, "wait 3\nscreen\npause\nprefs");
        });
        Assert.Contains("button: BuyStarterPackButton", Play.Panel(seen[0], "StarterPackOffer"));
        Assert.Contains("text: Maul Cop", Play.Panel(seen[0].Substring(seen[0].IndexOf("[Player]", StringComparison.Ordinal)), "CharacterSelectName"));
        Assert.Contains("text: Ace", Play.Panel(seen[1], "CharacterSelectName"));
        Assert.Contains("button: PlayButton", Play.Panel(paid, "CharacterSelectButtons"));
        Assert.Contains("\"goodguy_maul_copunlocked\":\"YES\"", paid);
        Assert.Contains("\"goodguy_ace_v2unlocked\":\"YES\"", paid);
    }

    // On the coin-price build (config useCoinsForIAPs, off in the bundled config): the store is never asked; a
    // short wallet ends in the error panel, a wallet of the pack's 4000 coins buys it.
    [Fact]
    public void WithCoinPricesAPackIsBoughtWithTheWalletAndNotTheStore()
    {
        StandInStore.Reset();
        var game = Play.Start(Play.PastTutorial(), "-useCoinsForIAPs", "YES");
        game.Run("frames 600");
        GameController.instance.showPanelWithName("StarterPackOffer", 0f);
        string shortWallet = Run(game, "frames 30\nclick BuyStarterPackButton\nwait 1\nscreen\npause\nprefs");
        EconomyController.incrementWallet(4000);
        GameController.instance.showPanelWithName("StarterPackOffer", 0f);
        string bought = Run(game, "resume\nclick dismiss button\nframes 30\nclick BuyStarterPackButton\nwait 5\nscreen\npause\nprefs");
        Assert.Contains("text: Purchase failed", Play.Panel(shortWallet, "PurchaseErrorPanel"));
        Assert.DoesNotContain("goodguy_maul_copunlocked", shortWallet);
        Assert.Null(Play.Panel(bought, "PurchaseErrorPanel"));
        Assert.Contains("\"goodguy_maul_copunlocked\":\"YES\"", bought);
        Assert.Contains("\"playerwallet\":\"0\"", bought);
    }
}
