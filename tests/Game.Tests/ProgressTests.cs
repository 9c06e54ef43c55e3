using System;
using System.IO;
using Xunit;

// Progress kept and merged with the cloud copy, leaving and coming back, analytics and attribution calls.
public class ProgressTests
{
    [Fact]
    public void ProgressAndTheCloudCopySurviveARestartUnderOneKeyEach()
    {
        string dir = Fresh.Engine();
        File.WriteAllText(Path.Combine(dir, "core.dmp"), "{\"version\":2,\"state\":{\"playerwallet\":\"250\"}}");
        // Another device's cloud copy: tutorial seen, a higher top score, its tickets and a pilot it unlocked.
        File.WriteAllText(Path.Combine(dir, "cloudstore.json"), "{\"bhasseentutorial\":\"YES\",\"bplayerisonnewcloudsavesystem\":\"YES\","
            + "\"iplayertopscore\":\"1200\",\"tplayergoldenticketmightycurrency\":\"otherdevice1:7\",\"g_originalpack\":"
            + "\"{\\\"groupKey\\\":\\\"originalpack\\\",\\\"groupedKeyValues\\\":[{\\\"key\\\":\\\"goodguy_ace_v2unlocked\\\",\\\"value\\\":\\\"YES\\\"}]}\"}");
        // The save's second copy in the app's internal folder: a pilot unlocked there.
        Directory.CreateDirectory(Path.Combine(dir, "internal"));
        File.WriteAllText(Path.Combine(dir, "internal", "core.dmp"), "{\"version\":2,\"state\":{\"goodguy_maul_copunlocked\":\"YES\"}}");
        Play.Run(dir, "frames 600\npause");
        File.Delete(Path.Combine(dir, "cloudstore.json"));

        string later = Play.Run(dir, "frames 600\nscreen\nprefs");
        Assert.Contains("button: PlayButton", later);
        Assert.Contains("\"playerwallet\":\"250\"", later);
        Assert.Contains("\"playertopscore\":\"1200\"", later);
        Assert.Contains("\"playergoldenticketmightycurrency\":\"otherdevice1:7\"", later);
        Assert.Contains("\"goodguy_ace_v2unlocked\":\"YES\"", later);
        Assert.Contains("\"goodguy_maul_copunlocked\":\"YES\"", later);
        Assert.DoesNotContain("\"playerTopScore\"", later);
        Assert.DoesNotContain("\"playerWallet\"", later);
    }

    [Fact]
    public void LeavingMidRoundSavesAndComingBackCountsASessionAndCountsDown()
    {
        string dir = Fresh.Engine();
        string run = Play.Run(dir, "frames 600\npause\nresume\nframes 5\nscreen\nframes 240\nscreen\npause\nprefs");
        int second = run.IndexOf("[GameTouchControlPanel]", run.IndexOf("[ThreeTwoOneCountdown]"));
        Assert.Contains("[ThreeTwoOneCountdown]", run.Substring(0, second));
        Assert.DoesNotContain("[ThreeTwoOneCountdown]", run.Substring(second));
        Assert.Contains("\"playersessioncount\":\"1\"", run);
    }

    // The A/B group is drawn once and saved; the events the game builds carry the saved group.
    [Fact]
    public void TheAbGroupIsSavedAndCarriedByTheAnalyticsEvents()
    {
        var game = Play.Start(Fresh.Engine(), "-enableAppsFlyer", "YES");
        game.Run("frames 600");
        game.Run("pause");
        string prefs = game.Prefs();
        Assert.Matches("\"aabg\":\"[1-6]0\"", prefs);
        var events = ShootySkiesAnalyticsController.instance;
        Assert.True(events.bootstrapCompleted);
        Assert.Contains("\"aabg\":\"" + (int)(AnalyticsController.Group)events.analyticsDictCache["group"] + "\"", prefs);
    }
}
