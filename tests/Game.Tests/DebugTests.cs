/*
 * Drives the game through Play scripts of frames, clicks, keys and screen or prefs dumps, and
 * checks that debug features show only when the game is launched with the development-build flags
 * in Dev. Most tests first run without those flags and then with them against the same save
 * folder. Because the folder is shared, the state carried from one run to the next is part of what
 * gets asserted.
 */
using System;
using System.IO;
using Xunit;

// The development build's debug menu, the autoplayer, the big screenshot.
public class DebugTests
{
    /// <summary>
    /// Flag and value pairs passed to Play.Run and Play.Start. The QA panel flag travels with the
    /// development build flag.
    /// </summary>
    static readonly string[] Dev = { "-developmentBuild", "YES", "-showQAPanel", "YES" };

    [Fact]
    public void TheDebugMenuAddsCoinsAndTravelsInTimeOnlyInTheDevelopmentBuild()
    {
        string dir = Play.PastTutorial();
        // Without the flags, the options screen dump must not list the debug button at all.
        Assert.DoesNotContain("DebugOptionsButton", Play.Run(dir, "frames 600\nclick options\nframes 60\nscreen"));

        // One script adds 1000 coins, moves the clock forward one day between two screen dumps,
        // turns god mode on and opens the status panel. The closing pause then prefs dumps the
        // saved keys.
        string output = Play.Run(dir, "frames 600\nclick options\nframes 60\nclick DebugOptionsButton\nframes 60\nclick CoinsButton\nframes 60\n" +
            "click Add1000CoinsButton\nframes 30\nclick backbutton\nframes 60\nclick TimeButton\nframes 60\nscreen\nclick ForwardOneDayButton\nframes 10\n" +
            "screen\nclick backbutton\nframes 60\nclick GodModeButton\nframes 10\nscreen\nclick StatusButton\nframes 30\nscreen\npause\nprefs", Dev);
        Assert.Contains("\"playerwallet\":\"1000\"", output);
        // Keeps only the output lines that show the in-game date. The dumps before and after
        // ForwardOneDayButton should each give one such line, and the two must differ.
        string[] times = Array.FindAll(output.Split('\n'), l => l.Contains("December 2026") || l.Contains("January 2027"));
        Assert.Equal(2, times.Length);
        Assert.NotEqual(times[0], times[1]);
        Assert.Contains("text: God mode on", output);
        Assert.Contains("[DebugStatusPanel]", output);   // the status button's debugStatus script shows it

        // Reset everything leaves no golden tickets for the next start.
        Play.Run(dir, "frames 600\nclick options\nframes 60\nclick DebugOptionsButton\nframes 60\nclick TicketsButton\nframes 60\n" +
            "click Add10TicketsButton\nframes 30\nclick backbutton\nframes 60\nclick ResetAllButton\nframes 60", Dev);
        // A fresh start on the same folder reads the saved state back. The ticket count is then
        // read straight from EconomyController in process.
        Play.Start(dir).Run("frames 600");
        Assert.Equal(0, EconomyController.playerGoldenTickets());
    }

    [Fact]
    public void TheAutoplayerStartedByTheConfigFlagFliesARoundByItself()
    {
        string dir = Play.PastTutorial();
        // Runs 5400 frames with no input at all. A saved top score other than zero shows the
        // autoplayer flew and scored by itself.
        string output = Play.Run(dir, "frames 5400\npause\nprefs", "-developmentBuild", "YES", "-startAutoPlayerAutomatically", "YES");
        Assert.DoesNotContain("\"playertopscore\":\"0\"", output);
        // Guards the check above: if the key were absent, DoesNotContain would pass without
        // proving anything.
        Assert.Contains("\"playertopscore\":\"", output);
    }

    [Fact]
    public void TheEqualsKeyWritesTheBigScreenshotInTheDevelopmentBuild()
    {
        string dir = Fresh.Engine();
        Play.Run(dir, "frames 300\nkey Equals\nframes 60");
        // Without the flags, the key writes no screenshot.
        Assert.Empty(Shots(dir));
        Play.Run(dir, "frames 300\nkey Equals\nframes 60", Dev);
        string[] shots = Shots(dir);
        Assert.Single(shots);
        byte[] png = File.ReadAllBytes(shots[0]);
        // The file is deleted before the size checks, so a failing assertion leaves nothing behind
        // for the next run's Single check.
        File.Delete(shots[0]);
        // A PNG stores its width in bytes 16 to 19 and its height in bytes 20 to 23, big-endian.
        // Width 1280 is 0x00000500, the bytes 0, 0, 5, 0.
        Assert.Equal(1280, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
        Assert.Equal(720, (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);
    }

    // In the development build a logged exception shows the error panel with its message.
    [Fact]
    public void ALoggedExceptionShowsTheErrorPanelOnlyInTheDevelopmentBuild()
    {
        var game = Play.Start(Play.PastTutorial());
        game.Run("frames 600");
        // The exception is logged from the test itself, so the panel reacts to any logged
        // exception and not only the game's own.
        UnityEngine.Debug.LogException(new InvalidOperationException("boom"));
        game.Run("frames 30");
        Assert.Null(Play.Panel(game.ShowScreen(), "DevErrorPanel"));

        game = Play.Start(Play.PastTutorial(), Dev);
        game.Run("frames 600");
        UnityEngine.Debug.LogException(new InvalidOperationException("boom"));
        game.Run("frames 30");
        // The panel text is the exception's type name, a colon, then its message.
        Assert.Contains("text: InvalidOperationException: boom", Play.Panel(game.ShowScreen(), "DevErrorPanel"));
    }

    // The desktop folder when there is one, else the save folder.
    static string[] Shots(string dir)
    {
        string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        // An empty desktop path falls back to the save folder.
        string where = desktop.Length > 0 ? desktop : dir;
        // A missing folder gives an empty array instead of throwing. Only files carrying the 1x
        // screenshot prefix are counted.
        return Directory.Exists(where) ? Directory.GetFiles(where, "CCScreenshot_1x_*.png") : new string[0];
    }
}
