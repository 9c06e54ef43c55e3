using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// Achievements, their screen and tickets, the platform's achievements, leaderboards, pilot XP, and the language at start,
// changing it, localized text, What's New, through the host's scenes.
public class AchievementLanguageTests
{
    // A returning player (one start done) whose save says the golden ticket machine is unlocked, as it is once
    // enough pilots are owned; achievements count only from then on.
    static string TicketPlayer(params (string key, string value)[] more)
    {
        string dir = Fresh.Engine();
        Play.Run(dir, "frames 600");
        string path = Path.Combine(dir, "core.dmp");
        var save = JsonNode.Parse(File.ReadAllText(path));
        save["state"]["goldenticketmachineisavailable"] = "true";
        foreach (var (key, value) in more) save["state"][key] = value;
        File.WriteAllText(path, save.ToJsonString());
        return dir;
    }


    static JsonNode Saved(string dir, string file) => JsonNode.Parse(File.ReadAllText(Path.Combine(dir, file)));

    [Fact]
    public void AnAchievementEarnedShowsItsBannerIsKeptAndIsReportedToGameServices()
    {
        string dir = TicketPlayer();
        var commands = new System.Text.StringBuilder();
        for (int i = 0; i < 20; i++) commands.Append("frames 15\nscreen\n");
        string run = Play.Run(dir, commands.ToString());

        Assert.Contains("[AchievementUnlockedBanner]\n  text: Crew Cabin\n", run);
        var group = JsonNode.Parse((string)Saved(dir, "core.dmp")["state"]["achievement_crew_cabin"]);
        Assert.True((bool)group["unlocked1"]);
        Assert.False((bool)group["unlocked2"]);
        Assert.Equal(100, (double)Saved(dir, "playgames.json")["achievements"]["CgkIvfn9y4MIEAIQEA"]);
    }

    // Each pilot unlocked adds a step to the collector and sets the fanatic to the share of 30 now unlocked.
    [Fact]
    public void UnlockedPilotsAreReportedAsStepsAndAsAShareOfAll()
    {
        string dir = Play.PastTutorial();
        var game = Play.Start(dir);
        game.Run("frames 600");
        EconomyController.unlockItem("goodguy_ghost");
        game.Run("frames 2");
        EconomyController.unlockItem("goodguy_maul_cop");
        game.Run("frames 2");
        var achievements = Saved(dir, "playgames.json")["achievements"];
        Assert.Equal(4, (int)achievements["GPGS_ACHIEVEMENT_ID_COLLECTOR"]);
        Assert.Equal(13, (int)achievements["GPGS_ACHIEVEMENT_ID_FANATIC"]);   // 4 of 30
    }

    [Fact]
    public void TheAchievementsScreenListsTheLevelsAndPaysGoldenTicketsForAnUnclaimedLevel()
    {
        string dir = TicketPlayer();
        string run = Play.Run(dir, "frames 600\nclick backbutton\nframes 30\nscreen\nclick AchievementsButton\nframes 60\nscreen\n" +
            "click dismiss button\nframes 240\nscreen");
        var screens = run.Split("[Player]");

        Assert.Contains("  text: Achievements\n  text: 1\n", Play.Panel(screens[0], "FitoutBottomButtons"));   // the badge: one unclaimed level
        Assert.Contains("[AchievementsInfoPanel]", screens[1]);                                             // the first visit explains
        string list = Play.Panel(screens[2], "AchievementsPanel");
        Assert.Contains("text: The Big Score\n", list);
        Assert.Contains("text: Crew Cabin\n", list);
        Assert.Contains("text: Unlock 4 pilots\n  text: 2 / 4\n  text: 2 / 2\n", list);
        var group = JsonNode.Parse((string)Saved(dir, "core.dmp")["state"]["achievement_crew_cabin"]);
        Assert.True((bool)group["gotTicket1"]);
        Assert.EndsWith(":5", (string)Saved(dir, "core.dmp")["state"]["playergoldenticketmightycurrency"]);
    }

    // The platform's achievements, and the achievements button blinking.
    [Fact]
    public void ThePlatformScreenOpensSignedInAndAnUnlockMissingThereIsPushedWhenAchievementsAreShown()
    {
        string dir = TicketPlayer();
        Play.Run(dir, "frames 600");
        File.WriteAllText(Path.Combine(dir, "playgames.json"), "{\"scores\":{}}");   // the platform lost it
        var logs = new List<string>();
        var game = Play.Start(dir);
        Application.LogCallback log = (text, stack, type) => logs.Add(text);
        Application.logMessageReceived += log;
        try
        {
            game.Run("frames 600");
            // With a level's tickets unclaimed the hangar's achievements button blinks.
            var blinking = Object.FindObjectOfType<AchievementsButtonBlinker>().theButtonImage;
            Sprite shown = blinking.sprite;
            game.Run("wait 0.4");
            Assert.NotEqual(shown, blinking.sprite);
            game.Run("click AchievementsOSButton");
            Assert.Contains("[PlayGames] ShowAchievementsUI", logs);
            Assert.Null(Saved(dir, "playgames.json")["achievements"]);
            game.Run("click AchievementsButton");
            game.Run("frames 60");
            Assert.Equal(100, (double)Saved(dir, "playgames.json")["achievements"]["CgkIvfn9y4MIEAIQEA"]);
        }
        finally { Application.logMessageReceived -= log; }
    }

    // The in-game board (Steam's; Google Play shows its own) has a back-end (SteamController, a stub in the first commit) that always fails.
    [Fact]
    public void SavedBestScoresAreReportedAndTheInGameBoardShowsTheBackEndsFailure()
    {
        string dir = TicketPlayer(("playertopscore", "1234"), ("playertopballscore", "56"));
        string run = Play.Run(dir, "frames 600\nclick scoresactive\nframes 60\nscreen");

        var scores = Saved(dir, "playgames.json")["scores"];
        Assert.Equal(1234, (int)scores["CgkIvfn9y4MIEAIQAQ"]);
        Assert.Equal(56, (int)scores["CgkIvfn9y4MIEAIQDQ"]);
        Assert.Null(Play.Panel(run, "LeaderboardPanel"));   // Google Play shows its own board
        run = Play.Run(dir, "frames 600\nclick scoresactive\nframes 60\nscreen", "-marketplace", "steam");
        Assert.Contains("text: Global high scores\n", Play.Panel(run, "LeaderboardPanel"));
        Assert.Contains("text: Error\n", Play.Panel(run, "LeaderboardErrorPanel"));
    }

    // The counting rules: a single game's points fill the current level, what is over carries into the next one, an
    // unlock on the platform's level is reported, and a group bound to a difficulty counts nothing on another.
    [Fact]
    public void PointsFillTheCurrentLevelCarryIntoTheNextAndCountOnlyOnTheRequiredDifficulty()
    {
        string dir = TicketPlayer();
        Play.Run(dir, "frames 600");
        var game = Play.Start(dir);
        game.Run("frames 600");
        var groups = AchievementController.instance.achievementGroups;
        var score = groups.Find(g => g.id == "achievement_the_big_score");
        var furious = groups.Find(g => g.id == "achievement_the_big_score_furious");

        EconomyController.incrementCurrentScore(600);
        Assert.Equal(600, score.ProgressForLevel(1));
        Assert.False(score.LevelUnlocked(1));
        EconomyController.incrementCurrentScore(500);
        Assert.True(score.LevelUnlocked(1));
        Assert.Equal(1000, score.ProgressForLevel(1));
        Assert.Equal(1100, score.ProgressForLevel(2));
        Assert.Equal(2, score.currentLevel);
        Assert.Equal(0, furious.ProgressForLevel(1));
        game.Run("frames 2");
        Assert.Equal(100, (double)Saved(dir, "playgames.json")["achievements"]["CgkIvfn9y4MIEAIQMg"]);
        var saved = JsonNode.Parse((string)Saved(dir, "core.dmp")["state"]["achievement_the_big_score"]);
        Assert.True((bool)saved["unlocked1"]);
    }

    // Pilot XP is a feature behind the progression controller's switch (off in the shipped scene); turned on, a boss
    // killed adds XP to the pilot in play, the level bar shows it, and reaching the first requirement levels up.
    [Fact]
    public void WithProgressionOnABossKilledAddsPilotXPShownOnTheLevelBarAndLevelsUp()
    {
        string dir = Fresh.Engine();
        Play.Run(dir, "frames 600");
        var game = Play.Start(dir);
        VerticalProgressionController progression = null;
        for (int i = 0; i < 600 && progression == null; i++)
        {
            game.Run("frames 1");
            progression = Object.FindObjectOfType<VerticalProgressionController>();
        }
        progression.TurnVerticalProgressionOn = true;
        game.Run("frames 600");

        NotificationServer.instance.postNotification("BossWasKilled");
        game.Run("frames 120");
        Assert.Contains("[LevelProgressBanner]\n  text: 50/100\n", game.ShowScreen());
        Assert.Equal(50, EconomyController.playerIntForKey("goodguy_cat_shooty_xp"));

        NotificationServer.instance.postNotification("BossWasKilled");
        game.Run("frames 90");
        Assert.Contains("[LevelUpLozenge]", game.ShowScreen());
        Assert.Equal(1, EconomyController.playerIntForKey("goodguy_cat_shooty_level"));

        // The next game over shows the level-up, which moves out by itself, and the game over goes on.
        string over = "";
        foreach (string line in "click PlayButton\nwait 1\nclick PauseButton\nframes 30\nclick EndGameButton\nwait 3\nscreen\nwait 8\nscreen".Split('\n')) over += game.Run(line);
        Assert.Matches(@"\[EndOfGame LevelUpPanel\][\s\S]*\[GameOverMenu\]", over);
    }

    [Fact]
    public void TheLanguageAtStartIsTheSavedChoiceElseTheDeviceLanguageElseTheFirstSupported()
    {
        string french = Fresh.Engine();
        Play.Run(french, "frames 600", "--language", "French");
        Assert.Contains("text: Jouer\n", Play.Run(french, "frames 600\nscreen", "--language", "French"));
        Assert.Contains("text: Jouer\n", Play.Run(french, "frames 600\nscreen", "--language", "English"));   // the saved choice wins

        string german = Fresh.Engine();
        Play.Run(german, "frames 600", "--language", "German");
        Assert.Contains("text: Play\n", Play.Run(german, "frames 600\nscreen", "--language", "German"));
        Assert.Contains("MIGHTY_PLAYER_LANGUAGE\tEnglish", File.ReadAllText(Path.Combine(german, "playerprefs.txt")));
    }

    [Fact]
    public void TheLanguagesPanelListsEachLanguageInItsOwnNameAndAClickChangesTheLabelsAndIsSaved()
    {
        string dir = Fresh.Engine();
        Play.Run(dir, "frames 600");
        string run = Play.Run(dir, "frames 600\nclick options\nframes 30\nclick LanguageButton\nframes 60\nscreen\n" +
            "click French\nframes 60\nscreen");
        var screens = run.Split("[Player]");

        string panel = Play.Panel(screens[0], "LanguagesPanel");
        Assert.Contains("text: English\n  text: Français\n", panel);
        Assert.Contains("button: French\n", panel);
        string options = Play.Panel(screens[1], "OptionsPanel");
        Assert.Contains("text: Langue\n", options);
        Assert.Contains("text: Difficile\n", options);   // the current level's button, Hard
        Assert.DoesNotContain("text: Language\n", options);
        Assert.Contains("MIGHTY_PLAYER_LANGUAGE\tFrench", File.ReadAllText(Path.Combine(dir, "playerprefs.txt")));
        Assert.Contains("text: Jouer\n", Play.Run(dir, "frames 600\nscreen"));
    }

    [Fact]
    public void InArabicLabelsRunRightToLeftLineByLine()
    {
        string dir = TicketPlayer();
        string run = Play.Run(dir, "frames 600\nclick options\nframes 30\nclick LanguageButton\nframes 60\nclick Arabic\nframes 60\nscreen");
        string achievements = Play.Run(dir, "frames 600\nclick AchievementsButton\nframes 60\nscreen");

        // "استعادة المشتريات" (restore purchases), laid out left to right (its letters last first), wraps after its first
        // word; the game then shows the wrapped lines last first.
        Assert.Contains("text: ةداعتسا / تايرتشملا \n", Play.Panel(run, "OptionsPanel"));
        // An achievement's Arabic name, laid out the same way (an English fallback would show its words last first).
        Assert.Contains("text: ىربكلا ةجيتنلا\n", Play.Panel(achievements, "AchievementsPanel"));
    }

    [Fact]
    public void WhatsNewShowsOnceForANewVersion()
    {
        string dir = Fresh.Engine();
        // The tutorial's round, then Play again: the hangar loads (two fitout notifications, 0.8 s apart); closed, it stays closed.
        string first = Play.Run(dir, "frames 1200\nclick Restart\nframes 110\nscreen\nclick backbutton\nframes 300\nscreen");
        var screens = first.Split("[Player]");
        Assert.Contains("text: New pilots and daily missions!\n", Play.Panel(screens[0], "WhatsNewPanel"));
        Assert.Null(Play.Panel(screens[1], "WhatsNewPanel"));
        Assert.Null(Play.Panel(Play.Run(dir, "frames 600\nscreen"), "WhatsNewPanel"));

        var save = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "core.dmp")));
        save["state"]["lastwhatsnewversion"] = "3.0";
        File.WriteAllText(Path.Combine(dir, "core.dmp"), save.ToJsonString());
        Assert.NotNull(Play.Panel(Play.Run(dir, "frames 600\nscreen"), "WhatsNewPanel"));
    }

    // The languagePatch script's row, in the player's language column, overlays the table at start; gold tags colour.
    [Fact]
    public void ALanguagePatchRowOverlaysTheTableAtStartAndItsGoldTagsAreColoured()
    {
        string dir = Play.PastTutorial();
        string resources = Resources.RootPath;
        string patched = Directory.CreateDirectory(Path.Combine(dir, "resources")).FullName;
        foreach (var file in Directory.GetFiles(resources)) File.Copy(file, Path.Combine(patched, Path.GetFileName(file)));
        File.WriteAllText(Path.Combine(patched, "languagePatch.txt"), "key\tfrench\tenglish\nPLAY\tVolez\t<goldopen>Fly<goldclose>\n");
        Resources.RootPath = patched;
        try
        {
            var game = Play.Start(dir);
            game.Run("frames 600");
            Assert.Contains("text: <color=#FFD900FF>Fly</color>\n", Play.Panel(game.ShowScreen(), "FitoutBottomButtons"));
        }
        finally { Resources.RootPath = resources; }
    }

    // A long date in the player's language, the fire-button glyph by the last input (mouse, then keys), config-text labels.
    [Fact]
    public void DatesFollowTheLanguageTheFireGlyphFollowsTheInputAndConfigTextShowsTheConfigValue()
    {
        var game = Play.Start(Fresh.Engine(), "--desktop", "--language", "French");
        game.Run("frames 600");
        Assert.Equal("vendredi 13 novembre 2026", LocalizationController.LocalizedLongDateString(new System.DateTime(2026, 11, 13)));

        var label = new GameObject("FireHint", typeof(UnityEngine.UI.Text));
        label.SetActive(false);
        var text = label.AddComponent<LocalizedUIText>();
        text.key = "COINS_TO_GO";
        text.substituteControllerFireIcon = true;
        label.SetActive(true);
        Assert.Equal("Encore ﬂ pièces", label.GetComponent<UnityEngine.UI.Text>().text);
        game.Run("key Space");
        label.SetActive(false);
        label.SetActive(true);
        Assert.Equal("Encore · pièces", label.GetComponent<UnityEngine.UI.Text>().text);

        var version = new GameObject("Version", typeof(UnityEngine.UI.Text));
        version.AddComponent<ConfigText>().key = "bundleVersion";
        game.Run("frames 1");
        Assert.Equal("3.1.0", version.GetComponent<UnityEngine.UI.Text>().text);
    }
}
