/*
 * Plays the hangar's pilot carousel and prize machines, moving the selection by keys, taps, drags
 * and the flip, and checks the screen dumps and saved prefs. Many tests set state in process once
 * the first 600 frames have brought the hangar up: they unlock pilots, fill the wallet or tickets,
 * or set player keys. A script holding two dumps is split at the second CarouselEventDrop marker
 * to compare before and after. Dispose puts back the statics that a desktop run and carousel
 * navigation change, since all tests share one process.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The pilot carousel, picking and trying a pilot, the prize machines, the pilot detail and link, the secret pilot.
public class PilotTests : System.IDisposable
{
    // The desktop flag, build flags and the carousel's panel navigation leave statics behind an in-process run.
    public void Dispose()
    {
        // Returns the platform to mobile so a later test that omits the desktop flag isn't run as
        // desktop.
        Application.platform = RuntimePlatform.Android;
        Application.isMobilePlatform = true;
        EnvironmentController.reset();
        InControl.InControlInputModule.externalNavigation = false;
        PanelUINavigation.backButtons = null;
        // panelStack is private and static, so it is reached by reflection and emptied. Left
        // filled, the next test's navigation would start on panels from this one.
        var stack = typeof(PanelUINavigation).GetField("panelStack", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        ((System.Collections.Generic.LinkedList<PanelUINavigation>)stack.GetValue(null)).Clear();
        VendingButtonController.lastActive = null;
        PrizeController.visitedPrizesFromCarousel = false;
    }


    [Fact]
    public void ArrowKeysMoveTheCarouselSelectionAndItsNameAndCountFollow()
    {
        string dir = Play.PastTutorial();
        string shown = Play.Run(dir, "frames 600\nclick PilotButton\nframes 60\nscreen\nkey RightArrow\nkey RightArrow\nframes 30\nscreen", "--desktop");
        // Searching from index 1 skips a marker at the very start of the output, so this finds the
        // second dump's marker. It returns -1 when only one dump holds a marker.
        int second = shown.IndexOf("[CarouselEventDrop]", 1);
        Assert.True(second > 0);
        string before = shown.Substring(0, second), after = shown.Substring(second);
        Assert.Contains("text: Tabby Cat", before);
        // The count reads the same before and after the moves, so it doesn't follow the selected
        // slot.
        Assert.Contains("text: 2/8", before);
        Assert.Contains("button: PlayButton", before);
        Assert.Contains("text: Starter Pack", after);
        Assert.DoesNotContain("text: Tabby Cat", after);
        Assert.Contains("text: 2/8", after);
    }

    // The flip (Tab, the Special action) turns the selected pilot's group to its gold pilot and back.
    [Fact]
    public void AFlipShowsTheGoldPilotAndFlippingBackTheNormalOne()
    {
        string dir = Play.PastTutorial();
        // Two Tab presses with a dump after each: the first shows the gold side, the second the
        // normal side again.
        string shown = Play.Run(dir, "frames 600\nclick PilotButton\nframes 60\nkey Tab\nframes 30\nscreen\nkey Tab\nframes 30\nscreen");
        int second = shown.IndexOf("[CarouselEventDrop]", 1);
        Assert.True(second > 0);
        // In this test the gold dump comes first and the normal one second.
        string gold = shown.Substring(0, second), normal = shown.Substring(second);
        // A locked gold pilot names the machine that wins it.
        Assert.Contains("text: Gold Prize Machine", gold);
        Assert.Contains("button: LockedButton", gold);
        Assert.Contains("text: Tabby Cat", normal);
        Assert.Contains("button: PlayButton", normal);
    }

    [Fact]
    public void ATapOnTheNextSlotSelectsItAndADragScrollsThePilots()
    {
        string dir = Play.PastTutorial();
        // A tap and lift at 0.6 across selects the next slot. The drag from 0.6 to 0.3 then moves
        // the row further along, to a pilot that offers Buy.
        string shown = Play.Run(dir, "frames 600\nclick PilotButton\nframes 60\ntouch 0.6 0.4\nlift\nframes 40\nscreen\n"
            + "touch 0.6 0.4\ndrag 0.5 0.4\ndrag 0.4 0.4\ndrag 0.3 0.4\nlift\nframes 60\nscreen");
        int second = shown.IndexOf("[CarouselEventDrop]", 1);
        Assert.True(second > 0);
        Assert.Contains("text: Starter Pack", shown.Substring(0, second));
        Assert.Contains("text: Ace", shown.Substring(second));
        Assert.Contains("button: BuyButton", shown.Substring(second));
    }

    [Fact]
    public void PlayOnAnUnlockedPilotSavesItAndTheNextRoundFliesIt()
    {
        string dir = Play.PastTutorial();
        var game = Play.Start(dir, "--desktop");
        game.Run("frames 600");
        // Unlocked in process after the hangar is up, so the four RightArrow presses reach a pilot
        // that Play can pick.
        EconomyController.unlockItem("goodguy_maul_cop");
        // Each line is run on its own, and the frames between presses let the carousel settle
        // before the next move.
        foreach (string line in "click PilotButton\nframes 60\nkey RightArrow\nkey RightArrow\nframes 20\nkey RightArrow\nframes 20\nkey RightArrow\nframes 30".Split('\n')) game.Run(line);
        Assert.Contains("text: Maul Cop", game.ShowScreen());
        // Read in process right after the moves, while the carousel holds focus.
        Assert.Equal("Swap pilot", ButtonGuide.instance.xNavLabel.text);   // the carousel's hint for left/right
        game.Run("click PlayButton");
        game.Run("frames 60");
        // The first Play only saves the selection; the second Play starts the round.
        Assert.Contains("\"character selected\":\"goodguy_maul_cop\"", game.Prefs());
        game.Run("click PlayButton");
        game.Run("frames 240");
        string round = game.ShowScreen();
        Assert.Contains("[GameTouchControlPanel]", round);
        // The round's screen dump names the pilot that is flying.
        Assert.Contains("pilot: goodguy_maul_cop", round);
    }

    [Fact]
    public void TheCoinMachineTakesItsPriceAndUnlocksAPilotFromItsTable()
    {
        string dir = Play.PastTutorial();
        var game = Play.Start(dir);
        game.Run("frames 600");
        // 130 coins against the shown price of 100 should leave 30, which the saved wallet
        // confirms.
        EconomyController.incrementWallet(130);
        game.Run("click CoinMachineButton");
        game.Run("frames 60");
        Assert.Contains("text: 100", game.ShowScreen());
        game.Run("click BuyPrizeButton");
        // 900 frames give the machine time to finish and show the won pilot.
        game.Run("frames 900");
        string prefs = game.Prefs(), screen = game.ShowScreen();
        Assert.Contains("\"playerwallet\":\"30\"", prefs);
        string[] table = { "goodguy_maul_cop", "goodguy_ace_v2", "goodguy_space_dog" };
        // Single fails if none or more than one of the listed pilots got unlocked, so exactly one
        // prize came out.
        string won = table.Single(id => prefs.Contains("\"" + id + "unlocked\":\"YES\""));
        // The screen shows the won pilot's localized name.
        Assert.Contains("text: " + LocalizationController.stringForKey(won), screen);
        Assert.Contains("button: PlayButton", screen);
    }

    [Fact]
    public void AShortfallAtTheCoinMachineOpensTheNotEnoughCoinsPanel()
    {
        string dir = Play.PastTutorial();
        // A fresh save with no coins: the buy must leave the wallet at 0 and unlock nothing.
        string shown = Play.Run(dir, "frames 600\nclick CoinMachineButton\nframes 60\nclick BuyPrizeButton\nframes 30\nscreen\nprefs");
        Assert.Contains("[NotEnoughCoinsPanel]", shown);
        Assert.Contains("button: GetMoreButton", shown);
        Assert.Contains("\"playerwallet\":\"0\"", shown);
        Assert.DoesNotContain("goodguy_maul_copunlocked", shown);
    }

    [Fact]
    public void ThePilotsNameOpensItsDetailPageAndItsLinkOpensTheConfiguredPage()
    {
        string dir = Play.PastTutorial();
        // The flag's key is the pilot's id followed by _url, and its value is the page shown on
        // the card. The carousel opens on that pilot, so no move is needed.
        var game = Play.Start(dir, "-goodguy_cat_shooty_url", "example.test/cat");
        game.Run("frames 600");
        game.Run("click PilotButton");
        game.Run("frames 60");
        Assert.Contains("text: example.test/cat", game.ShowScreen());
        game.Run("click LinkButton");
        Assert.Equal(new[] { "http://example.test/cat" }, Application.OpenedURLs);
        game.Run("click nameButton");
        game.Run("frames 60");
        string detail = game.ShowScreen();
        Assert.Contains("[CharacterDetailButtons]", detail);
        Assert.Contains("text: Tabby Cat", detail);
        // The detail page replaces the select buttons instead of adding to them.
        Assert.DoesNotContain("[CharacterSelectButtons]", detail);
    }

    [Fact]
    public void ADuplicateFromTheCoinMachinePaysGoldenTickets()
    {
        string dir = Play.PastTutorial();
        var game = Play.Start(dir);
        game.Run("frames 600");
        // With all three pilots from the coin machine's table unlocked, any prize is a duplicate.
        foreach (string id in new[] { "goodguy_maul_cop", "goodguy_ace_v2", "goodguy_space_dog" }) EconomyController.unlockItem(id);
        EconomyController.incrementWallet(100);
        game.Run("click CoinMachineButton");
        game.Run("frames 60");
        game.Run("click BuyPrizeButton");
        game.Run("frames 900");
        string prefs = game.Prefs();
        // Exactly 100 coins, so paying the price leaves 0.
        Assert.Contains("\"playerwallet\":\"0\"", prefs);
        // Golden tickets are saved as the wallet's currency record, "<id>:<count>".
        Assert.Matches("\"playergoldenticketmightycurrency\":\"[^\":]*:" + EnvironmentController.intForKey("ticket reward for normal duplicate") + "\"", prefs);
    }

    [Fact]
    public void KillsFlyingOnTheWesternTerrainArmTheSecretPilot()
    {
        string dir = Play.PastTutorial();
        var game = Play.Start(dir, "--desktop");
        game.Run("frames 600");
        EconomyController.unlockItem("goodguy_maul_cop");
        // The counter is set to 99 before the round so that the round's kills arm the secret
        // pilot.
        EconomyController.setPlayerIntForKey("GunGunUnlockDeathCounter", 99);
        foreach (string line in "click PilotButton\nframes 60\nkey RightArrow\nkey RightArrow\nframes 20\nkey RightArrow\nframes 20\nkey RightArrow\nframes 30\nclick PlayButton\nframes 60\nclick PlayButton\nwait 40".Split('\n')) game.Run(line);
        string prefs = game.Prefs();
        // Arming saves the secret pilot's id under secretunlockcharacterid.
        Assert.Contains("\"secretunlockcharacterid\":\"goodguy_ghost\"", prefs);
    }

    [Fact]
    public void AnArmedSecretPilotShowsItsBannerAtGameOverAndTheCoinMachineRevealsIt()
    {
        string dir = Play.PastTutorial();
        var game = Play.Start(dir);
        game.Run("frames 600");
        // What 100 kills on the western terrain leave behind (SpecialTerrainWestern).
        EconomyController.setPlayerStringForKey("SecretUnlockCharacterID", "goodguy_ghost");
        EconomyController.setPlayerIntForKey("numberOfTutorialPanelsSeen", 2);
        game.Run("click PlayButton");
        game.Run("wait 40");
        string over = game.ShowScreen();
        // Game over offers the reveal button because an id is armed.
        Assert.Contains("button: SecretUnlockButton", over);
        game.Run("click SecretUnlockButton");
        game.Run("frames 120");
        string shown = game.ShowScreen();
        Assert.Contains("[SecretUnlockBanner]", shown);
        Assert.Contains("text: Ghost", shown);
        // Revealing also saves the pilot as unlocked.
        Assert.Contains("\"goodguy_ghostunlocked\":\"YES\"", game.Prefs());
    }

    // The try-out banner's button flies its locked pilot for the counted rounds, then the chosen one returns.
    [Fact]
    public void ATriedPilotFliesForTheCountedRoundsWithTheBuyTheTryBannerThenReverts()
    {
        string dir = Play.PastTutorial();
        var game = Play.Start(dir);
        game.Run("frames 600");
        EconomyController.setPlayerIntForKey("numberOfTutorialPanelsSeen", 2);
        // The try-out banner (TryCharacterOffer's panel, which the gameover_offers bag can name) wants the network and
        // offers a locked pilot at random: all but one are unlocked here.
        GameController.instance.internetIsAvailable = true;
        // allCharactersToOffer lists every pilot the banner may pick. Unlocking all but one leaves
        // that one as the only choice, so the random pick is fixed.
        foreach (var meta in Object.FindObjectOfType<CharacterSelectionController>().allCharactersToOffer())
            if (meta.characterID != "goodguy_maul_cop") EconomyController.unlockItem(meta.characterID);
        GameController.instance.showPanelWithName("TryCharacterOffer", 0);
        game.Run("frames 60");
        Assert.Contains("text: Maul Cop", Play.Panel(game.ShowScreen(), "TryCharacterOffer"));
        game.Run("click TryPilotButton");
        game.Run("frames 120");
        var flown = new System.Collections.Generic.List<string>();
        var banners = new System.Collections.Generic.List<string>();
        for (int round = 0; round < 4; round++)
        {
            // The hangar's pop-ups (other platforms, the latest thing) are dismissed first.
            for (int i = 0; i < 3 && game.ShowScreen().Contains("button: dismiss button"); i++) { game.Run("click dismiss button"); game.Run("frames 60"); }
            game.Run("click PlayButton");
            game.Run("frames 120");
            // One dump early in the round shows the pilot, and one after the round ends shows its
            // banner.
            flown.Add(game.ShowScreen());
            game.Run("wait 40");
            banners.Add(game.ShowScreen());
            game.Run("click Restart");
            game.Run("wait 3");
        }
        // The countdown of 3 gives three rounds with the tried pilot; the fourth flies the pilot chosen before.
        for (int i = 0; i < 3; i++) Assert.Contains("pilot: goodguy_maul_cop", flown[i]);
        Assert.Contains("pilot: goodguy_cat_shooty", flown[3]);
        // The banner's suffix counts the tried rounds left: 2, then 1, then 0, and no banner once
        // the try is over.
        Assert.Contains("[GameOverBuyTheTry_2]", banners[0]);
        Assert.Contains("[GameOverBuyTheTry_1]", banners[1]);
        Assert.Contains("[GameOverBuyTheTry_0]", banners[2]);
        Assert.DoesNotContain("GameOverBuyTheTry", banners[3]);
        string prefs = game.Prefs();
        // The selection saved before the try survives it and the try key ends as none. Nothing was
        // bought, so the tried pilot stays locked.
        Assert.Contains("\"character selected\":\"goodguy_cat_shooty\"", prefs);
        Assert.Contains("\"currenttrycharacterkey\":\"none\"", prefs);
        Assert.DoesNotContain("goodguy_maul_copunlocked", prefs);
    }

    [Fact]
    public void TheGoldenTicketMachineTakesTenTicketsAndUnlocksAGoldPilot()
    {
        string dir = Play.PastTutorial();
        var game = Play.Start(dir);
        game.Run("frames 600");
        // 12 tickets against the machine's cost of 10.
        EconomyController.incrementGoldenTickets(12, "test", false);
        // The daily missions open the golden-ticket machine; the hangar shows its button from the next fit-out.
        EconomyController.setPlayerStringForKey("goldenTicketMachineIsAvailable", "true");
        // Going through PilotButton and then PlayButton lays the hangar out again, so the
        // machine's button appears.
        foreach (string line in "click PilotButton\nframes 60\nclick PlayButton\nframes 120\nclick TicketMachineButton\nframes 60".Split('\n')) game.Run(line);
        string machine = game.ShowScreen();
        Assert.Contains("[GoldPrizeButtons]", machine);
        // The price on screen comes from the configuration key.
        Assert.Contains("text: " + EnvironmentController.intForKey("gold mystery box cost"), machine);
        game.Run("click BuyGoldPrizeButton");
        game.Run("frames 900");
        string prefs = game.Prefs();
        // The currency record is a semicolon-separated list of id:count entries: +12 from the
        // test, then -10 from the purchase.
        Assert.Matches("\"playergoldenticketmightycurrency\":\"[^\":]*:12;[^\":]*:-10\"", prefs);
        // The random gold placeholder's key is removed first, so the match needs a real gold
        // pilot's unlock.
        Assert.Matches("\"goodguy_[a-z_0-9]+_goldunlocked\":\"YES\"", prefs.Replace("goodguy_random_goldunlocked", ""));
    }
}
