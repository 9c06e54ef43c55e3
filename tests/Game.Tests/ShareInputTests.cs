/*
 * Drives the game through Play's scripted runs and started hosts, then checks the printed screens,
 * the player prefs, the requests a StandInServer received, the opened URLs and the shared files.
 * Most tests build one save directory past the tutorial and run the game on it more than once.
 * Later runs therefore see what earlier runs saved. Server-backed tests answer each request from a
 * lambda over its form or JSON body, then count the requests to show retries and caching. Input
 * tests read engine objects and singletons between commands to check state that the screen dump
 * does not print.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

// Sharing, links, support codes, support data, more games; input devices, keyboard menus, rebinding, fire mode.
public class ShareInputTests
{
    [Fact]
    public void ADeepLinkedSupportCodeIsCheckedByTheRedeemServerAndItsGrantApplied()
    {
        // The accepted codes match case-insensitively, and claimed holds each redeemed code, so a
        // second redeem of the same code gets the claimed answer instead of the grant.
        var codes = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "GIFT42", "GIFT43" };
        var claimed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        using var server = new StandInServer((request, body) =>
        {
            var form = StandInServer.Form(body);
            string code = form.GetValueOrDefault("supportid", "");
            // A request that lacks a gamestate field, or names a supportid outside the set, gets
            // an error body.
            if (!form.ContainsKey("gamestate") || !codes.Contains(code)) return "{\"errorMessage\":\"unknown code\"}";
            // HashSet.Add returns false for a code already present, so only the first redeem of
            // each code reaches the grant below.
            if (!claimed.Add(code)) return "{\"message\":\"claimed\"}";
            // The grant's fields are what the first run asserts in prefs: coins 500 as
            // playerwallet, the listed character as unlocked, and adfree as legacyadremoval.
            return "{\"message\":\"success\",\"data\":[{\"coins\":500,\"tickets\":3,\"adfree\":1,\"characters\":[\"goodguy_piggy_gold\"]}]}";
        });
        // Every run below reuses this directory and the one server, whose claimed set carries the
        // first redeem of GIFT42 into the second run.
        string dir = Play.PastTutorial();
        // The deep link's plug-in leaves the opened URL in PlayerPrefs "url"; the game reads it at boot.
        File.AppendAllText(Path.Combine(dir, "playerprefs.txt"), "s\turl\tgame://redeem?code=GIFT42\n");

        // The redeem shows the server's answer once it has come.
        string first = Play.Run(dir, "wait 10\nscreen\nprefs", "-customerSupportURL", server.Url + "redeem");
        Assert.Contains("[RedeemSuccessPanel]", first);
        Assert.Contains("\"playerwallet\":\"500\"", first);
        Assert.Contains("\"goodguy_piggy_goldunlocked\":\"YES\"", first);
        Assert.Contains("\"legacyadremoval\":\"YES\"", first);

        // The desktop player takes the code from its command line, which holds none of the host's flags.
        string again = Play.Run(dir, "wait 10\nscreen", "-customerSupportURL", server.Url + "redeem", "-customersupport=GIFT42");
        // GIFT42 is already in the server's claimed set, so this run shows the claimed panel and
        // never the success panel.
        Assert.Contains("[RedeemAlreadyClaimed]", again);
        Assert.DoesNotContain("[RedeemSuccessPanel]", again);

        // A code the server does not know is tried once more a second later, then the error panel shows.
        File.AppendAllText(Path.Combine(dir, "playerprefs.txt"), "s\turl\tgame://redeem?code=NOPE\n");
        // Waiting 12 seconds rather than 10 leaves room for the retry that comes a second after
        // the first error.
        string unknown = Play.Run(dir, "wait 12\nscreen", "-customerSupportURL", server.Url + "redeem");
        Assert.Contains("[RedeemErrorPanel]", unknown);
        // Exactly two requests name NOPE: the first try and its single retry.
        Assert.Equal(2, server.Requests.Count(r => r.Contains("supportid=NOPE")));

        // A link opened while the game is away, after the hangar has loaded again (from the pilots): the answer shows on return.
        var game = Play.Start(dir, "-customerSupportURL", server.Url + "redeem");
        // Opening the pilots and going back loads the hangar again, and pause leaves the game away
        // when the link's URL is stored.
        foreach (string line in "frames 600\nclick PilotButton\nframes 120\nclick backbutton\nframes 120\npause".Split('\n')) game.Run(line);
        UnityEngine.PlayerPrefs.SetString("url", "game://redeem?code=GIFT43");   // what the link plug-in leaves
        game.Run("resume");
        // Polls in ten-frame steps with a short sleep, at most 100 times, until a GIFT43 request
        // has reached the server; the 120 frames after it let the answer's panel show.
        for (int i = 0; i < 100 && server.Requests.Count(r => r.Contains("supportid=GIFT43")) == 0; i++) { game.Run("frames 10"); System.Threading.Thread.Sleep(10); }
        game.Run("frames 120");
        Assert.Contains("[RedeemSuccessPanel]", game.ShowScreen());
    }
    [Fact]
    public void SupportDataIsPostedAfterARestoreAndTheReferenceIdShows()
    {
        // Holds the last posted body, so the test can read back the uuid the game sent.
        string posted = null;
        using var server = new StandInServer((request, body) =>
        {
            posted = body;
            var payload = System.Text.Json.JsonDocument.Parse(body).RootElement;
            string data = payload.GetProperty("data").GetString();
            // A body with another game id, or data without both a purchases and a state section,
            // gets Code 400; otherwise the uuid comes back as requestId.
            if (payload.GetProperty("gameid").GetString() != "shootyskies" || !data.Contains("\"purchases\"") || !data.Contains("\"state\"")) return "{\"Code\":400}";
            return "{\"Code\":200,\"requestId\":\"" + payload.GetProperty("uuid").GetString() + "\"}";
        });
        string dir = Play.PastTutorial();
        // --route sends requests for the support host to this server's host and port.
        var host = Play.Start(dir, "--route", "supportrequest.example=" + new Uri(server.Url).Authority);
        // Lets the store's restore succeed for this test only; the finally block turns it off
        // again even if a step throws.
        UnityEngine.Purchasing.StandInStore.Pays = true;
        try
        {
            host.Run("frames 600");
            host.Run("click options");
            host.Run("frames 30");
            host.Run("click SupportDataButton");
            host.Run("frames 30");
            host.Run("click RestoreButton");
            // Polls in five-frame steps, at most 120 times, until the sent panel appears.
            for (int i = 0; i < 120 && !host.ShowScreen().Contains("[SupportDataSentPanel]"); i++) { host.Run("frames 5"); System.Threading.Thread.Sleep(10); }
        }
        finally { UnityEngine.Purchasing.StandInStore.Pays = false; }
        host.Run("frames 60");
        string screen = host.ShowScreen();
        Assert.NotNull(posted);
        string uuid = System.Text.Json.JsonDocument.Parse(posted).RootElement.GetProperty("uuid").GetString();
        // The sent panel's text line shows the uuid from the posted body, which the server echoed
        // as requestId.
        Assert.Contains("  text: " + uuid + "\n", Play.Panel(screen, "SupportDataSentPanel"));
        Assert.DoesNotContain("[SupportDataErrorPanel]", screen);
        Assert.DoesNotContain("[SupportDataPanel]", screen);
    }

    [Fact]
    public void TheFireModePanelSetsChargedMissilesAndTheOptionsToggleShowsItAfterARestart()
    {
        string dir = Play.PastTutorial();
        // A single run dumps the fire mode panel before and after choosing missiles; the two dumps
        // differ in the mode's name and its hint.
        string panel = Play.Run(dir, "frames 600\nclick options\nframes 30\nclick FireModeButton\nframes 30\nscreen\nclick MissilesButton\nscreen");
        Assert.Contains("text: Bullets\n  text: Hold to fire\n  button: BulletsButton", panel);
        Assert.Contains("text: Missiles\n  text: Hold to charge missiles\n  button: BulletsButton", panel);

        // A new run on the same directory shows the options toggle set by the saved choice, with
        // no main gun button.
        string options = Play.Run(dir, "frames 600\nclick options\nframes 30\nscreen");
        Assert.Contains("button: ChargeMissilesOnButton", options);
        Assert.DoesNotContain("button: MainGunOnButton", options);
        // Clicking the charge-missiles toggle switches it back to the main gun.
        string back = Play.Run(dir, "frames 600\nclick options\nframes 30\nclick ChargeMissilesOnButton\nscreen");
        Assert.Contains("button: MainGunOnButton", back);
    }

    [Fact]
    public void AFlightKeyIsRebound_AUsedKeyIsRefused_EscapeCancels_AndTheSavedBindingFliesTheCraft()
    {
        string dir = Play.PastTutorial();
        // Five KeyboardControls dumps: the defaults; Up waiting for a key; Up bound to W; Down
        // waiting after W is refused because Up already uses it; and Down restored after Escape
        // cancels.
        string run = Play.Run(dir, "frames 600\nclick backbutton\nclick options\nframes 30\nclick KeyboardControlsButton\nframes 30\nscreen\n"
            + "click RebindUpButton\nscreen\nkey W\nframes 2\nscreen\nclick RebindDownButton\nkey W\nscreen\nkey Escape\nframes 2\nscreen\nprefs", "--desktop");
        // Splits the output on the panel heading and keeps each dump's text lines, cut before its
        // first button line.
        var screens = run.Split("[KeyboardControls]").Skip(1).Select(s => s.Substring(0, s.IndexOf("button:"))).ToArray();
        Assert.Equal(5, screens.Length);
        Assert.Contains("text: Up arrow\n  text: Down arrow", screens[0]);
        Assert.Contains("text: ??\n  text: Down arrow", screens[1]);
        Assert.Contains("text: W\n  text: Down arrow", screens[2]);
        Assert.Contains("text: W\n  text: ??", screens[3]);
        Assert.Contains("text: W\n  text: Down arrow", screens[4]);
        // The prefs dump holds the saved binding as a tab-separated key and value.
        Assert.Contains("Fly Up_key\tW", run);

        // The next start flies the craft up with W (speeding up, then coasting), and no longer with the up arrow.
        var host = Play.Start(dir, "--desktop");
        try
        {
            host.Run("frames 600");
            host.Run("click PlayButton");
            host.Run("wait 4");
            var craft = UnityEngine.Object.FindObjectOfType<PlayerController>().transform;
            float start = craft.position.z;
            host.Run("hold UpArrow");
            host.Run("frames 30");
            host.Run("release UpArrow");
            host.Run("frames 30");
            // Compared to three decimal places: holding the up arrow no longer moves the craft at
            // all.
            Assert.Equal(start, craft.position.z, 3);
            host.Run("hold W");
            host.Run("frames 30");
            host.Run("release W");
            host.Run("frames 30");
            Assert.True(craft.position.z > start + 1f, "the craft stayed at " + craft.position.z);
        }
        finally
        {
            // Puts the engine's platform statics back to Android and mobile, and resets
            // EnvironmentController, so later tests do not start as desktop.
            UnityEngine.Application.platform = UnityEngine.RuntimePlatform.Android;
            UnityEngine.Application.isMobilePlatform = true;
            EnvironmentController.reset();
        }
    }

    [Fact]
    public void TheLinkPanelsOpenTheirConfiguredLinksAndDismissalsStopThePopup()
    {
        string dir = Play.PastTutorial();
        var host = Play.Start(dir, "-ratingurl", "127.0.0.1:9/rate", "-questy_url", "http://127.0.0.1:9/latest",
            "-shooty_steam_url", "http://127.0.0.1:9/steam");
        host.Run("frames 600");
        var game = GameController.instance;
        // Four dismissals in a row, which the asserts below expect as a dismiss count of 4 and the
        // stop-showing flag set.
        for (int i = 0; i < 4; i++)
        {
            game.showPanelWithName("PlayOnOtherPlatformPanel", 0f);
            host.Run("frames 30");
            // An empty result from the click is what each dismissal is expected to print.
            Assert.Equal("", host.Run("click dismiss button"));
            host.Run("frames 60");
        }
        game.showPanelWithName("PlayOnOtherPlatformPanel", 0f);
        host.Run("frames 30");
        host.Run("click PlayOnSteamButton");
        game.showPanelWithName("VoteYes", 0f);
        host.Run("frames 30");
        host.Run("click RateUsButton");
        game.showPanelWithName("LatestThingPanel", 0f);
        host.Run("frames 30");
        host.Run("click LatestThingButton");
        host.Run("frames 60");

        Assert.Equal(new[] { "http://127.0.0.1:9/steam", "http://127.0.0.1:9/rate", "http://127.0.0.1:9/latest" }, UnityEngine.Application.OpenedURLs);
        // The dismissal and rating keys end in the major version, while the key for having seen
        // the latest game has no suffix.
        string version = ConfigurationController.majorVersion();
        Assert.Equal(4, EconomyController.playerIntForKey("OtherPlatformDismissed" + version, 0));
        Assert.Equal("YES", EconomyController.playerStringForKey("OtherPlatformStopShowing" + version));
        Assert.Equal("YES", EconomyController.playerStringForKey("player_has_rated" + version));
        Assert.Equal("YES", EconomyController.playerStringForKey("player_has_seen_questy"));
        Assert.DoesNotContain("[PlayOnOtherPlatformPanel]", host.ShowScreen());
        Assert.DoesNotContain("[LatestThingPanel]", host.ShowScreen());
    }
    [Fact]
    public void TheDeathPolaroidAndThePilotPhotoGoToTheShareSheetAndTheOverlayComesDown()
    {
        // The first start's tutorial round, fired through for a while so that it scores, ends on the game-over menu.
        string dir = Fresh.Engine();
        var host = Play.Start(dir);
        // The touch is held for 8 seconds so that the tutorial round fires long enough to score
        // before it ends.
        foreach (string line in "frames 300\ntouch 0.5 0.3\nwait 8\nlift".Split('\n')) host.Run(line);
        // Waits up to 90 seconds, one second at a time, for the game-over menu.
        for (int i = 0; i < 90 && !host.ShowScreen().Contains("[GameOverMenu]"); i++) host.Run("wait 1");
        host.Run("wait 1");
        string run = "";
        // The Android chooser takes the picture and text; coming back from it (pause, resume) ends the share.
        foreach (string line in "click share\nframes 60\nscreen\nclick share\nframes 5\nscreen\npause\nresume\nframes 120\nscreen".Split('\n')) run += host.Run(line);
        host.Run("quit");
        string[] screens = run.Split("[Player]");
        Assert.Contains("[DeathPolaroidBanner]\n  button: share", screens[0]);
        Assert.DoesNotContain("[GameOverMenu]", screens[0]);
        Assert.Contains("[darkDrop]", screens[1]);
        string shared = Path.Combine(dir, "shared");
        Assert.Single(Directory.GetFiles(shared, "*.jpg"));
        // shared.txt holds the share text: a top score with no leading zero, then an exclamation
        // mark and a space.
        Assert.Matches(@"^New top score: [1-9][0-9]*! $", File.ReadAllText(Path.Combine(shared, "shared.txt")));
        Assert.DoesNotContain("[darkDrop]", screens[2]);
        Assert.DoesNotContain("[DeathPolaroidBanner]", screens[2]);

        // The carousel's share button photographs the pilot once the hangar is back and shares that picture.
        Directory.Delete(shared, true);
        string carousel = Play.Run(dir, "frames 600\nclick PilotButton\nframes 60\nclick ShareButton\nframes 60\nscreen\npause\nresume\nframes 60\nscreen");
        screens = carousel.Split("[Player]");
        // The panel names the pilot, Tabby Cat, while the overlay is up.
        Assert.Contains("[CarouselSharePanel]\n  text: Tabby Cat\n", screens[0]);
        Assert.Contains("[darkDrop]", screens[0]);
        Assert.Single(Directory.GetFiles(shared, "*.jpg"));
        Assert.DoesNotContain("[darkDrop]", screens[1]);
        Assert.DoesNotContain("[CarouselSharePanel]", screens[1]);
        // After resume the hangar's bottom buttons are shown again.
        Assert.Contains("[FitoutBottomButtons]", screens[1]);
    }

    [Fact]
    public void MoreGamesListsTheServedCatalogueAndCachesItAndItsImages()
    {
        // The server returns these bytes as the one logo; Latin1 maps each byte to one char, so
        // the body carries them unchanged.
        byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");
        // Both platform catalogue paths get the same list: one entry with a logo, one without, and
        // one marked hide; any other path gets null.
        using var server = new StandInServer((request, body) =>
            request.Url.AbsolutePath is "/android.json" or "/linuxplayer.json"
                ? "{\"games\":[{\"appID\":\"com.example.rocket\",\"title\":\"Rocket Race\",\"desc\":\"Race rockets\",\"logo\":\"rocket.png\",\"store\":\"http://127.0.0.1:9/rocket\",\"events\":[]},"
                  + "{\"appID\":\"com.example.tank\",\"title\":\"Tank Trek\",\"desc\":\"Drive tanks\",\"store\":\"http://127.0.0.1:9/tank\",\"events\":[]},"
                  + "{\"appID\":\"com.example.hidden\",\"title\":\"Hidden\",\"hide\":true,\"events\":[]}]}"
                : request.Url.AbsolutePath == "/img/rocket.png" ? Encoding.Latin1.GetString(png) : null);
        string dir = Play.PastTutorial();
        const string commands = "frames 600\nclick options\nframes 30\nclick MoreGamesButton\nframes 120\nscreen";
        string first = Play.Run(dir, commands, "-moreGamesURL", server.Url.TrimEnd('/'));
        // The hidden entry is left out, and each shown entry gives a text line and a button named
        // by its appID.
        Assert.Contains("[MoreGamesPanel]\n  text: Rocket Race: Race rockets\n  text: Tank Trek: Drive tanks\n  button: com.example.rocket\n  button: com.example.tank\n", first);
        Assert.DoesNotContain("Hidden", first);
        Assert.True(File.Exists(Path.Combine(dir, "moregames", "rocket.png")));
        int served = server.Requests.Count;
        // Two requests: the catalogue and the rocket's logo, since the tank entry names no logo.
        Assert.Equal(2, served);

        string again = Play.Run(dir, commands, "-moreGamesURL", server.Url.TrimEnd('/'));
        Assert.Contains("[MoreGamesPanel]\n  text: Rocket Race: Race rockets\n  text: Tank Trek: Drive tanks\n  button: com.example.rocket\n  button: com.example.tank\n", again);
        // The second run shows the same list with no new request, so both the catalogue and the
        // image come from the moregames cache.
        Assert.Equal(served, server.Requests.Count);

        // On the desktop the keys go down from the back button to the list's first entry, and Return opens its store link.
        var host = Play.Start(dir, "--desktop", "-moreGamesURL", server.Url.TrimEnd('/'));
        foreach (string command in (commands + "\nkey DownArrow\nkey DownArrow\nkey Return").Split('\n')) host.Run(command);
        Assert.Equal(new[] { "http://127.0.0.1:9/rocket" }, UnityEngine.Application.OpenedURLs);
    }
    [Fact]
    public void TheLastInputTypeFollowsKeysAndTouchesAndSwitchesMouseRaycasting()
    {
        string dir = Play.PastTutorial();
        var host = Play.Start(dir);
        host.Run("frames 600");
        // After boot, LastInputType is MouseOrTouch and UI raycasting is on.
        var input = SingletonMono<ControllerSupportManager>.instance;
        var raycaster = UnityEngine.Object.FindObjectOfType<UnityEngine.UI.GraphicRaycaster>();
        var module = UnityEngine.Object.FindObjectOfType<InControl.InControlInputModule>();
        Assert.Equal(ControllerSupportManager.InputType.MouseOrTouch, input.LastInputType);
        Assert.True(raycaster.enabled);

        // A key press switches to Keyboard and turns off both the raycaster and the input module's
        // mouse input.
        host.Run("key RightArrow");
        host.Run("frames 2");
        Assert.Equal(ControllerSupportManager.InputType.Keyboard, input.LastInputType);
        Assert.False(raycaster.enabled);
        Assert.False(module.allowMouseInput);

        // A touch with a drag and lift switches back to MouseOrTouch and turns both on again.
        host.Run("touch 0.5 0.5");
        host.Run("drag 0.6 0.6");
        host.Run("lift");
        host.Run("frames 2");
        Assert.Equal(ControllerSupportManager.InputType.MouseOrTouch, input.LastInputType);
        Assert.True(raycaster.enabled);
        Assert.True(module.allowMouseInput);
    }
}
