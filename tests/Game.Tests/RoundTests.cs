using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// Jobs 8, 15, 17, 19, 20: a round started from the hangar, paused and resumed, lost (with a continue offer), scored,
// and back to the hangar; then the continue price and high-score rules.
public class RoundTests
{
    static string seeded;

    // A save folder past the tutorial (a first start plays it), copied afresh for each test.
    static string HangarData()
    {
        if (seeded == null)
        {
            seeded = Fresh.Engine();
            Play.Run(seeded, "frames 600");
        }
        string dir = Path.Combine(Path.GetTempPath(), "gametest-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        foreach (var file in Directory.GetFiles(seeded)) File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
        return dir;
    }

    static string Section(string screen, string panel)
    {
        var m = Regex.Match(screen, @"\[" + Regex.Escape(panel) + @"\]\n((  .*\n)*)");
        return m.Success ? m.Value : null;
    }

    [Fact]
    public void PlayInTheHangarStartsTheRoundWithItsHud()
    {
        string output = Play.Run(HangarData(), "frames 600\nclick PlayButton\nwait 2\nscreen");
        Assert.Contains("button: PauseButton", output);
        Assert.NotNull(Section(output, "ScorePanel"));
        Assert.NotNull(Section(output, "QuestProgressBanner"));
        Assert.DoesNotContain("button: PlayButton", output);
        Assert.DoesNotContain("button: PilotButton", output);
    }

    [Fact]
    public void ThePauseButtonStopsPlayAndResumeCountsDownBackIntoTheRound()
    {
        string[] screens = Play.Run(HangarData(),
            "frames 600\nclick PlayButton\nwait 1\npause\nresume\nscreen\nwait 4\nclick PauseButton\nwait 15\nscreen\n" +
            "click ResumeButton\nwait 4\nscreen\nwait 30\nscreen").Split("[Player]");
        // Back from the background mid-round: the 3-2-1 countdown.
        Assert.NotNull(Section(screens[0], "ThreeTwoOneCountdown"));
        // Paused for 15 s: the paused panel stays and the idle craft is not shot down.
        Assert.Contains("button: ResumeButton", Section(screens[1], "PausedGamePanel"));
        Assert.Null(Section(screens[1], "GameOverMenu"));
        // Resumed: after the countdown the pause button is back, and play runs on until the idle craft is lost.
        Assert.Null(Section(screens[2], "PausedGamePanel"));
        Assert.Null(Section(screens[2], "ThreeTwoOneCountdown"));
        Assert.Contains("button: PauseButton", screens[2]);
        Assert.Contains("button: Restart", Section(screens[3], "GameOverMenu"));
    }

    [Fact]
    public void ALostRoundShowsTheGameOverMenuAndSavesTheNewHighScore()
    {
        string output = Play.Run(HangarData(), "frames 600\nclick PlayButton\nwait 30\nscreen\nprefs");
        Assert.Contains("button: Restart", Section(output, "GameOverMenu"));
        Assert.NotNull(Section(output, "MysteryBoxBanner"));
        int top = int.Parse(Regex.Match(output, "\"playertopscore\":\"(\\d+)\"").Groups[1].Value);
        Assert.True(top > 0, "high score saved: " + top);
        Assert.Contains("\"CgkIvfn9y4MIEAIQAQ\":" + top, output);   // sent to the leaderboard
    }

    [Fact]
    public void RestartAfterGameOverGoesBackToTheHangarAndPlayStartsTheNextRound()
    {
        string[] screens = Play.Run(HangarData(),
            "frames 600\nclick PlayButton\nwait 20\nclick Restart\nwait 3\nscreen\nclick PlayButton\nwait 2\nscreen").Split("[Player]");
        Assert.Null(Section(screens[0], "GameOverMenu"));
        Assert.Null(Section(screens[0], "MysteryBoxBanner"));
        Assert.Contains("button: PlayButton", Section(screens[0], "FitoutBottomButtons"));
        Assert.Contains("button: PilotButton", Section(screens[0], "FitoutMiddleButtons"));
        Assert.Contains("button: PauseButton", screens[1]);
        Assert.DoesNotContain("button: PlayButton", screens[1]);
    }

    // Frames until the panel shows (at most 30 s of play); the screen then.
    static string Until(Host.GameHost game, string panel)
    {
        string screen = game.ShowScreen();
        for (int i = 0; i < 60 && Section(screen, panel) == null; i++)
        {
            game.Run("wait 0.5");
            screen = game.ShowScreen();
        }
        return screen;
    }

    // The continue rules: a death with at least the minimum score (config 50) offers a continue priced at score x 0.5
    // coins, with its countdown; the countdown running out goes on to scoring. The round's score is set directly.
    [Fact]
    public void ADeathWithEnoughScoreOffersAContinuePricedByTheScoreThatTimesOutIntoScoring()
    {
        var game = Play.Start(HangarData());
        game.Run("frames 600");
        game.Run("click PlayButton");
        EconomyController.incrementWallet(100);
        EconomyController.incrementCurrentScore(120);
        string offer = Until(game, "ContinueBanner");
        Assert.Contains("button: dismiss button", Section(offer, "ContinueBanner"));
        string coins = Section(offer, "ContinueBannerCoins");
        int price = (int)System.Math.Round(EconomyController.playerScore() * 0.5);   // 120, and any kills the craft made
        Assert.True(price >= 60, "price " + price);
        Assert.Contains("text: " + price + "\n", coins);
        if (price <= 100) Assert.Contains("button: ContinueWithCoinsButton\n", coins);   // affordable with 100 coins
        Assert.NotNull(Section(offer, "ContinueBannerThermometer"));
        Assert.Null(Section(offer, "GameOverMenu"));
        string scoring = Until(game, "GameOverMenu");
        Assert.Null(Section(scoring, "ContinueBanner"));
        Assert.Contains("button: Restart", Section(scoring, "GameOverMenu"));
    }

    // The high-score rules: the session's first round saves its high score quietly; a later round that beats it
    // (and the config's 100) shows the high-score banner, and the new score is saved and sent to the leaderboard.
    [Fact]
    public void ALaterRoundBeatingTheHighScoreShowsTheHighScoreBannerAndSavesIt()
    {
        var game = Play.Start(HangarData());
        game.Run("frames 600");
        game.Run("click PlayButton");
        EconomyController.incrementCurrentScore(120);
        Until(game, "ContinueBanner");
        int firstScore = EconomyController.playerScore();
        game.Run("click dismiss button");
        string first = Until(game, "GameOverMenu");
        Assert.Null(Section(first, "HighScoreBanner"));
        Assert.Contains("\"playertopscore\":\"" + firstScore + "\"", game.Prefs());

        game.Run("click Restart");
        game.Run("wait 3");
        game.Run("click PlayButton");
        EconomyController.incrementCurrentScore(300);
        Until(game, "ContinueBanner");
        int secondScore = EconomyController.playerScore();
        game.Run("click dismiss button");
        string second = Until(game, "HighScoreBanner");
        Assert.Contains("text: ", Section(second, "HighScoreBanner"));
        Assert.Null(Section(second, "GameOverMenu"));
        string prefs = game.Prefs();
        Assert.Contains("\"playertopscore\":\"" + secondScore + "\"", prefs);
        Assert.Contains("\"CgkIvfn9y4MIEAIQAQ\":" + secondScore, prefs);
    }
}
