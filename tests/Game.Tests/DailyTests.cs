/*
 * Drives the daily missions calendar, daily reward and free gift: Save writes a fresh save folder,
 * the game starts on it, and newline-separated commands return a text dump that the assertions
 * search. Calendar tests wrap the game in OnDay, which moves the game's clock to noon of a chosen
 * day through the debug time offset and serves the real time from a local server. OnDay waits for
 * that network time before returning, and Dispose clears the offset, which the static CloudTime
 * holds and which would otherwise carry into the next test. Some tests seed counters by editing
 * the save's closing braces.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

// The daily missions calendar, a day's mission and its end, the daily reward, the free gift.
public class DailyTests
{
    // A saved player past the tutorial, with these pilots and coins.
    static string Save(int wallet, params string[] pilots)
    {
        // A fresh GUID-named folder per call means no two tests, or two runs of one test, share a
        // save.
        string dir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // Every value, the wallet included, is written as a quoted string, the same form the later
        // Replace calls insert; with wallet 100 and pilot goodguy_maul_cop the file reads
        // {"version":2,"state":{"hasseentutorial":"YES","playerwallet":"100","goodguy_maul_copunlocked":"YES"}}.
        var state = new StringBuilder("{\"version\":2,\"state\":{\"hasseentutorial\":\"YES\",\"playerwallet\":\"" + wallet + "\"");
        foreach (string pilot in pilots) state.Append(",\"" + pilot + "unlocked\":\"YES\"");
        // The save ends in the two closing braces, which later tests replace to insert further
        // keys just before them.
        File.WriteAllText(Path.Combine(dir, "core.dmp"), state + "}}");
        return dir;
    }

    /// <summary>
    /// Enough pilots to open the calendar, as the first test shows by finding no button with one
    /// and only the offline button with two; the unlock test expects its past day to play with the
    /// second.
    /// </summary>
    static readonly string[] threePilots = { "goodguy_cat_shooty", "goodguy_maul_cop", "goodguy_ace_v2" };

    // A time server on this machine (it answers the real time); the debug offset (the debug menu's time travel)
    // then moves the game's clock to noon of the test's day. The game waits for the network time before the hangar.
    sealed class OnDay : IDisposable
    {
        /// <summary>
        /// Answers every request with the current Unix seconds whatever its request or body, so the
        /// game's network time is the true time and only the debug offset moves it.
        /// </summary>
        readonly StandInServer server = new StandInServer((request, body) => "{\"unixtime\": " + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "}");
        public readonly Host.GameHost game;

        public OnDay(string dir, DateTime day, params string[] flags)
        {
            // Clearing first makes the shift below start from no offset, whatever a previous test
            // left.
            CloudTime.resetDebugTime();
            // Seconds from the current local time to noon of the given day: at 09:00 on the day
            // before, noon of the day is 27 hours ahead, 97200 seconds. Noon leaves twelve hours
            // on either side, so the shifted clock stays on that day through the run.
            CloudTime.incrementDebugTime((int)(day.Date.AddHours(12) - CloudTime.UtcTime().ToLocalTime()).TotalSeconds);
            // The caller's flags come first and the fallback endpoint is appended, directing the
            // game's time lookup to the local server.
            var args = new System.Collections.Generic.List<string>(flags) { "-CloudTimeHTTPFallbackEndpoint", server.Url };
            game = Play.Start(dir, args.ToArray());
            // Polls at most 300 times, two frames and a 10 ms sleep each, so at least about three
            // seconds of sleep before the assertion fails the test.
            for (int i = 0; i < 300 && !CloudTime.IsReady(); i++)
            {
                game.Run("frames 2");
                Thread.Sleep(10);
            }
            Assert.True(CloudTime.IsReady());
        }

        public string Run(string commands)
        {
            var output = new StringBuilder();
            // Each line goes to the host as its own command and the outputs are joined in order,
            // so one call can mix clicks, frame waits and dumps.
            foreach (string line in commands.Split('\n')) output.Append(game.Run(line));
            return output.ToString();
        }

        public void Dispose()
        {
            // The offset is cleared before the server goes away, so later tests that start the
            // game without OnDay see the true time.
            CloudTime.resetDebugTime();
            server.Dispose();
        }
    }

    [Fact]
    public void TheCalendarOpensAfterEnoughPilotsOnceTheNetworkTimeIsKnown()
    {
        // The config names 2 pilots besides the first (the random pilot counts as owned); offline, the greyed button says so.
        Assert.DoesNotContain("DailyMissions", Play.Run(Save(0, "goodguy_cat_shooty"), "frames 600\nscreen"));
        // With two owned pilots the button appears, but with no time server it is the offline
        // button, whose popup the click opens.
        Assert.Contains("[DailyMissionsOfflinePopup]", Play.Run(Save(0, "goodguy_cat_shooty", "goodguy_maul_cop"), "frames 600\nclick DailyMissionsOfflineButton\nframes 30\nscreen"));

        string dir = Save(0, threePilots);
        using (var day = new OnDay(dir, new DateTime(2026, 12, 13)))
        {
            string hangar = day.Run("frames 600\nscreen");
            // The hangar button carries the day of the month taken from the shifted clock.
            Assert.Contains("text: Daily missions\n  text: 13\n", hangar);
            // prefs is part of the same call so the dump also shows that this first visit saved
            // the viewed flag.
            string calendar = day.Run("click DailyMissionsButton\nframes 60\nscreen\nprefs");
            Assert.Contains("text: Here are some free golden tickets to start!", calendar);
            Assert.Contains("text: December", calendar);
            Assert.Contains("text: 11\n  text: locked\n", calendar);
            Assert.Contains("text: 13\n  text: today\n", calendar);
            Assert.Contains("text: 15\n  text: future\n", calendar);
            Assert.Contains("button: NextMonthButton (off)", calendar);
            Assert.Contains("\"hasvieweddailymissions\":\"true\"", calendar);
            // The first visit's welcome gift: the 20 tickets the info text announces.
            Assert.Equal(20, EconomyController.playerGoldenTickets());
            // InfoBackButton closes the welcome panel before paging; the previous month is the
            // earliest one reachable, as its disabled PrevMonthButton shows, just as
            // NextMonthButton was off in the current month.
            string november = day.Run("click InfoBackButton\nframes 30\nclick PrevMonthButton\nframes 10\nscreen");
            Assert.DoesNotContain("[DailyMissionsInfoPanel]", november);
            Assert.Contains("text: November\n  text: 1\n  text: locked\n", november);
            Assert.Contains("button: PrevMonthButton (off)", november);
        }
    }

    [Fact]
    public void APastDayIsUnlockedWithCoinsAndPlaysWithItsPilotAndTheCockpitShowsTheObjective()
    {
        string dir = Save(100, threePilots);
        using (var day = new OnDay(dir, new DateTime(2026, 11, 13)))
        {
            // Cells are numbered from the grid's first slot; in this month the first day sits in
            // slot 0, so CellButton12 is the 13th and CellButton2 below is the 3rd.
            string today = day.Run("frames 600\nclick DailyMissionsButton\nframes 60\nclick InfoBackButton\nframes 30\nclick CellButton12\nframes 30\nscreen");
            Assert.Contains("text: Friday, November 13, 2026\n  text: Escort\n", today);
            Assert.Contains("button: PlayMissionButton", today);
            // Today's mission plays without paying, so it offers no unlock button.
            Assert.DoesNotContain("UnlockMissionButton", today);
            string past = day.Run("click backbutton\nframes 30\nclick CellButton2\nframes 30\nscreen");
            Assert.Contains("text: Tuesday, November 3, 2026\n  text: Defeat enemies\n  text: Fast-charging missiles\n", past);
            Assert.Contains("button: UnlockMissionButton\n", past);
            Assert.Contains("button: PrevDayButton\n  button: NextDayButton\n", past);   // the days around it have missions too
            // Unlocking both pays and starts the round; pause and prefs then show the objective
            // panel and the saved unlock.
            string round = day.Run("click UnlockMissionButton\nframes 180\nscreen\npause\nprefs");
            Assert.Contains("[ObjectiveScorePanel]\n  text: Defeat enemies\n  text: Fast-charging missiles\n", round);
            Assert.True(DailyMissionController.instance.ModifierIsActive(GameModifier.MISSILES_FAST_CHARGE));   // a modifier the code acts on
            Assert.Contains("pilot: goodguy_maul_cop", round);
            // The day key's month and day are not zero-padded, as this asserted key shows.
            Assert.Contains("\"dailymissionunlocked-2026-11-3\":\"true\"", round);
            // 100 coins less the unlock leaves 50, so unlocking a past day costs 50 here.
            Assert.Contains("\"playerwallet\":\"50\"", round);
        }
    }

    [Fact]
    public void AFailedMissionIsReplayedAndCompletedForTicketsByDifficulty()
    {
        string dir = Save(0, threePilots);
        // The QA flag and its value add the buttons that fail and complete the objective on
        // demand.
        using (var day = new OnDay(dir, new DateTime(2026, 11, 13), "-showQAPanel", "YES"))
        {
            day.Run("frames 600\nclick DailyMissionsButton\nframes 60\nclick InfoBackButton\nframes 30\nclick CellButton12\nframes 30");
            // The QA build's buttons post the objective's failure and completion (ObjectiveWasFailed/Completed).
            string failed = day.Run("click PlayMissionButton\nframes 120\nclick FailMissionButton\nframes 120\nscreen");
            Assert.Contains("[DailyMissionsFailScreen]\n  text: Mission failed\n", failed);
            Assert.Contains("button: ReplayButton", failed);
            string replay = day.Run("click ReplayButton\nframes 200\nscreen");
            Assert.Contains("[PauseButtonPanel]", replay);
            // Still only the 20 from the first visit: the failure and the replay pay no tickets.
            Assert.Equal(20, EconomyController.playerGoldenTickets());
            string complete = day.Run("click CompleteMissionButton\nframes 300\nscreen");
            Assert.Contains("[DailyMissionsCompleteBanner]\n  text: Mission complete!\n", complete);
            Assert.Equal(40, EconomyController.playerGoldenTickets());   // 20 for a win on Hard, the default
            // Play.Panel narrows the dump to that banner's section before the match.
            Assert.Contains("button: WinPrizeButton", Play.Panel(complete, "DailyMissionsWinPrizeBanner"));   // tickets enough for the machine
            string calendar = day.Run("click ContinueButton\nframes 60\nscreen\nprefs");
            Assert.Contains("text: 13\n  text: done\n", calendar);
            Assert.Contains("\"dailymissioncompleted-2026-11-13\":\"true\"", calendar);
        }
    }

    [Fact]
    public void ADayRewardIsCollectedOnceAndTheBannerThenShowsTheHoursToTheNext()
    {
        string dir = Save(0);
        // One run claims the first day's reward, then the dump and prefs show the 40 coins in the
        // wallet and the counter saved.
        string first = Play.Run(dir, "frames 600\nclick DailyRewardButton\nframes 30\nscreen\nclick ClaimButton\nframes 600\nscreen\npause\nprefs");
        Assert.Contains("[DailyRewardPanel]", first);
        Assert.Contains("text: Day 1\n  text: 40\n", first);
        Assert.Contains("[FreeGiftMoney]\n  text: 40\n", first);
        Assert.Contains("\"dailyrewardsunlocked\":\"1\"", first);
        Assert.Contains("\"playerwallet\":\"40\"", first);

        // A second Play.Run on the same folder restarts the game on the saved state; the claimed
        // reward leaves a countdown banner in place of the button.
        string later = Play.Run(dir, "frames 600\nscreen");
        Assert.Matches(@"text: Next reward in \d+h", later);
        Assert.DoesNotContain("button: DailyRewardButton", later);
    }

    [Fact]
    public void AMysteryDayUnlocksWhatTheMysteryTableDrawsAndShowsIt()
    {
        string dir = Save(0);
        // Seeds the counter at 6 before the game starts, so the claim is the seventh day's, and
        // the counter reads 7 afterwards.
        File.WriteAllText(Path.Combine(dir, "core.dmp"), File.ReadAllText(Path.Combine(dir, "core.dmp")).Replace("}}", ",\"dailyrewardsunlocked\":\"6\"}}"));
        string run = Play.Run(dir, "frames 600\nclick DailyRewardButton\nframes 30\nclick ClaimButton\nframes 300\nscreen\nprefs");
        Assert.Contains("[UnlockDisplayButtons]", run);
        // The table (bootstrap.txt's daily_mystery_table) draws one of its items: that one is unlocked and named.
        string[] table = { "item_double_guns", "item_tom_cruze_missile", "item_mode_ball" };
        // Exactly one of the table's items must come out unlocked; the draw varies, so the test
        // finds the drawn item rather than naming it.
        string[] drawn = Array.FindAll(table, item => run.Contains("\"" + item + "unlocked\":\"YES\""));
        Assert.Single(drawn);
        string names = File.ReadAllText(Path.Combine(UnityEngine.Resources.RootPath, "localization_english.json"));
        // The drawn item's display name is read from the bundled English localization file so the
        // screen can be matched against it.
        string name = System.Text.RegularExpressions.Regex.Match(names, "\"" + drawn[0] + "\": \"([^\"]+)\"").Groups[1].Value;
        Assert.NotEqual("", name);
        Assert.Contains("text: " + name + "\n", run);
        Assert.Contains("\"dailyrewardsunlocked\":\"7\"", run);
        // The wallet stays at 0: this day pays an item, not coins.
        Assert.Contains("\"playerwallet\":\"0\"", run);
    }

    [Fact]
    public void PagingTheMonthsLeavesNoOtherMonthsMissionInAnEmptyDay()
    {
        // March is the bundled missions' last month and April has none: April's cells keep nothing of March's.
        using (var day = new OnDay(Save(0, threePilots), new DateTime(2027, 4, 13)))
        {
            // Paging to the previous month and back makes the panel redraw April after showing a
            // month with missions, which is when stale cells could remain.
            string april = day.Run("frames 600\nclick DailyMissionsButton\nframes 60\nclick InfoBackButton\nframes 30\nclick PrevMonthButton\nframes 10\nclick NextMonthButton\nframes 10\nscreen");
            Assert.Contains("text: April\n  text: --\n  text: future\n", april);
            // The grid is cut from the panel's header to the next line opening with "[", the
            // following panel's header; the +1 keeps the trailing newline.
            string grid = april.Substring(april.IndexOf("[DailyMissionsPanel]"));
            grid = grid.Substring(0, grid.IndexOf("\n[") + 1);
            // No cell text may open with a digit, so no April cell shows a day number.
            Assert.DoesNotMatch(@"text: [0-9]", grid);
        }
    }

    [Fact]
    public void TheFreeGiftBurstsIntoTheWalletAndRestartsItsTimer()
    {
        string dir = Save(0);   // past the game-over tutorial banners, so the game over offers the gift
        string core = Path.Combine(dir, "core.dmp");
        File.WriteAllText(core, File.ReadAllText(core).Replace("}}", ",\"numberoftutorialpanelsseen\":\"2\"}}"));
        // One round from the hangar to game over, then the gift offer, its activator and back
        // through ContinueButton; the three screen dumps and the prefs all land in run.
        string run = Play.Run(dir, "frames 600\nclick PlayButton\nwait 40\nclick FreeGiftButton\nframes 90\nscreen\nclick FreeGiftActivatorButton\nframes 300\nscreen\nclick ContinueButton\nframes 120\nscreen\npause\nprefs");
        Assert.Contains("[FreeGiftActivator]", run);
        // The gift pays 300 coins into an empty wallet, matching the wallet saved below.
        Assert.Contains("[FreeGiftMoney]\n  text: 300\n", run);
        Assert.Contains("button: ContinueButton", run);
        Assert.Contains("\"playerwallet\":\"300\"", run);
        Assert.Contains("\"freegiftscollected\":\"1\"", run);
        Assert.Contains("\"last free gift time\":\"", run);
        // Back at the offers, the banner is the gift timer: the time to the next gift and nothing to open.
        Assert.Matches(@"^\[FreeGiftOffer\]\n  text: Free gift\n  text: (29|30)m\n$", Play.Panel(run.Split("[Player]")[2], "FreeGiftOffer"));
    }

    // Played to its goal (20 seconds of escort, the finger down), the objective completes the mission and pays.
    [Fact]
    public void PlayingTodaysMissionToItsGoalCompletesItAndPaysTheTickets()
    {
        using (var day = new OnDay(Save(0, threePilots), new DateTime(2026, 12, 31)))
        {
            // CellButton32 is the 31st because this month's first day sits in slot 2; the touch
            // leaves the finger down for the escort, and no tickets beyond the first visit's 20
            // are paid yet.
            day.Run("frames 600\nclick DailyMissionsButton\nframes 60\nclick InfoBackButton\nframes 30\nclick CellButton32\nframes 30\nclick PlayMissionButton\nframes 120\ntouch 0.5 0.3");
            Assert.Equal(20, EconomyController.playerGoldenTickets());
            // 25 seconds covers the 20-second goal with a margin; completion then pays 20 tickets,
            // taking 20 to 40.
            string complete = day.Run("wait 25\nscreen\nprefs");
            Assert.Contains("[DailyMissionsCompleteBanner]\n  text: Mission complete!\n", complete);
            Assert.Contains("\"dailymissioncompleted-2026-12-31\":\"true\"", complete);
            Assert.Equal(40, EconomyController.playerGoldenTickets());
        }
    }

    // A points objective (no score object) counts the round's score toward its goal.
    [Fact]
    public void APointsMissionCountsTheRoundsScore()
    {
        using (var day = new OnDay(Save(0, threePilots), new DateTime(2026, 12, 11)))
        {
            // In the same month CellButton12 is the 11th; after six seconds of play with the
            // finger down, the round has scored.
            day.Run("frames 600\nclick DailyMissionsButton\nframes 60\nclick InfoBackButton\nframes 30\nclick CellButton12\nframes 30\nclick PlayMissionButton\nframes 120\ntouch 0.5 0.3\nwait 6");
            Assert.Equal("score_points", ObjectiveController.instance.currentObjective.name);
            Assert.True(EconomyController.playerScore() > 0, "score");
            // The objective's count equals the round's score exactly, so it takes the score itself
            // rather than counting on its own.
            Assert.Equal(EconomyController.playerScore(), ObjectiveController.instance.objectiveCurrentScore);
        }
    }
}
