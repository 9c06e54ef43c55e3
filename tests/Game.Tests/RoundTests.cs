using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// A round started from the hangar, paused and resumed, lost (with a continue offer), scored,
// and back to the hangar; then the continue price and high-score rules, and the video continue.
public class RoundTests
{

    [Fact]
    public void PlayInTheHangarStartsTheRoundWithItsHud()
    {
        string output = Play.Run(Play.PastTutorial(), "frames 600\nclick PlayButton\nwait 2\nscreen");
        Assert.Contains("button: PauseButton", output);
        Assert.NotNull(Play.Panel(output, "ScorePanel"));
        Assert.NotNull(Play.Panel(output, "QuestProgressBanner"));
        Assert.DoesNotContain("button: PlayButton", output);
        Assert.DoesNotContain("button: PilotButton", output);
    }

    [Fact]
    public void ThePauseButtonStopsPlayAndResumeCountsDownBackIntoTheRound()
    {
        string[] screens = Play.Run(Play.PastTutorial(),
            "frames 600\nclick PlayButton\nwait 1\npause\nresume\nscreen\nwait 4\nclick PauseButton\nwait 15\nscreen\n" +
            "click ResumeButton\nwait 4\nscreen\nwait 30\nscreen").Split("[Player]");
        // Back from the background mid-round: the 3-2-1 countdown.
        Assert.NotNull(Play.Panel(screens[0], "ThreeTwoOneCountdown"));
        // Paused for 15 s: the paused panel stays and the idle craft is not shot down.
        Assert.Contains("button: ResumeButton", Play.Panel(screens[1], "PausedGamePanel"));
        Assert.Null(Play.Panel(screens[1], "GameOverMenu"));
        // Resumed: after the countdown the pause button is back, and play runs on until the idle craft is lost.
        Assert.Null(Play.Panel(screens[2], "PausedGamePanel"));
        Assert.Null(Play.Panel(screens[2], "ThreeTwoOneCountdown"));
        Assert.Contains("button: PauseButton", screens[2]);
        Assert.Contains("button: Restart", Play.Panel(screens[3], "GameOverMenu"));
    }

    [Fact]
    public void RestartAfterGameOverGoesBackToTheHangarAndPlayStartsTheNextRound()
    {
        string[] screens = Play.Run(Play.PastTutorial(),
            "frames 600\nclick PlayButton\nwait 20\nclick Restart\nwait 3\nscreen\nclick PlayButton\nwait 2\nscreen").Split("[Player]");
        Assert.Null(Play.Panel(screens[0], "GameOverMenu"));
        Assert.Null(Play.Panel(screens[0], "MysteryBoxBanner"));
        Assert.Contains("button: PlayButton", Play.Panel(screens[0], "FitoutBottomButtons"));
        Assert.Contains("button: PilotButton", Play.Panel(screens[0], "FitoutMiddleButtons"));
        Assert.Contains("button: PauseButton", screens[1]);
        Assert.DoesNotContain("button: PlayButton", screens[1]);
    }

    // Frames until the panels show (at most 30 s of play); the screen then.
    static string Until(Host.GameHost game, params string[] panels)
    {
        string screen = game.ShowScreen();
        for (int i = 0; i < 60 && System.Array.Exists(panels, p => Play.Panel(screen, p) == null); i++)
        {
            game.Run("wait 0.5");
            screen = game.ShowScreen();
        }
        return screen;
    }

    // The game records the high score as it counts a kill: an enemy of the round is shot down as in play.
    static void KillAnEnemy(Host.GameHost game)
    {
        for (int i = 0; i < 60; i++)
        {
            var enemy = System.Array.Find(UnityEngine.Object.FindObjectsOfType<EnemyController>(), e => !e.killed && e.gameObject.activeInHierarchy);
            if (enemy != null)
            {
                enemy.makeYourPeace();
                return;
            }
            game.Run("wait 0.5");
        }
        Assert.Fail("no enemy came in 30 s");
    }

    // The continue rules: a death with at least the minimum score (config 50) offers a continue priced at score x 0.5
    // coins, with its countdown; the countdown running out goes on to scoring. The round's score is set directly.
    [Fact]
    public void ADeathWithEnoughScoreOffersAContinuePricedByTheScoreThatTimesOutIntoScoring()
    {
        var game = Play.Start(Play.PastTutorial());
        game.Run("frames 600");
        game.Run("click PlayButton");
        EconomyController.incrementWallet(100);
        EconomyController.incrementCurrentScore(120);
        string offer = Until(game, "ContinueBanner", "ContinueBannerCoins", "ContinueBannerThermometer");
        Assert.Contains("button: dismiss button", Play.Panel(offer, "ContinueBanner"));
        string coins = Play.Panel(offer, "ContinueBannerCoins");
        int price = (int)System.Math.Round(EconomyController.playerScore() * 0.5);   // 120, and any kills the craft made
        Assert.True(price >= 60, "price " + price);
        Assert.Contains("text: " + price + "\n", coins);
        Assert.Contains("button: ContinueWithCoinsButton\n", coins);   // affordable with 100 coins
        Assert.NotNull(Play.Panel(offer, "ContinueBannerThermometer"));
        Assert.Null(Play.Panel(offer, "GameOverMenu"));
        string scoring = Until(game, "GameOverMenu");
        Assert.Null(Play.Panel(scoring, "ContinueBanner"));
        Assert.Contains("button: Restart", Play.Panel(scoring, "GameOverMenu"));
    }

    // The high-score rules: the session's first round saves its high score quietly; a later round that beats it
    // (and the config's 100) shows the high-score banner, and the new score is saved and sent to the leaderboard.
    [Fact]
    public void ALaterRoundBeatingTheHighScoreShowsTheHighScoreBannerAndSavesIt()
    {
        var game = Play.Start(Play.PastTutorial());
        game.Run("frames 600");
        game.Run("click PlayButton");
        EconomyController.incrementCurrentScore(120);
        KillAnEnemy(game);
        Until(game, "ContinueBanner");
        int firstScore = EconomyController.playerScore();
        game.Run("click dismiss button");
        string first = Until(game, "GameOverMenu");
        Assert.Null(Play.Panel(first, "HighScoreBanner"));
        Assert.Contains("button: Restart", Play.Panel(first, "GameOverMenu"));
        Assert.NotNull(Play.Panel(first, "MysteryBoxBanner"));
        string firstPrefs = game.Prefs();
        Assert.Contains("\"playertopscore\":\"" + firstScore + "\"", firstPrefs);
        Assert.Contains("\"CgkIvfn9y4MIEAIQAQ\":" + firstScore, firstPrefs);   // sent to the leaderboard

        game.Run("click Restart");
        game.Run("wait 3");
        game.Run("click PlayButton");
        EconomyController.incrementCurrentScore(300);
        KillAnEnemy(game);
        Until(game, "ContinueBanner");
        int secondScore = EconomyController.playerScore();
        game.Run("click dismiss button");
        string second = Until(game, "HighScoreBanner");
        Assert.Contains("text: ", Play.Panel(second, "HighScoreBanner"));
        Assert.Null(Play.Panel(second, "GameOverMenu"));
        string prefs = game.Prefs();
        Assert.Contains("\"playertopscore\":\"" + secondScore + "\"", prefs);
        Assert.Contains("\"CgkIvfn9y4MIEAIQAQ\":" + secondScore, prefs);
        game.Run("click skip");   // the photo's skip goes on with the game over
        Assert.NotNull(Play.Panel(Until(game, "GameOverMenu"), "MysteryBoxBanner"));
    }

    // With the network up, a death with a score offers a video continue; the ad stand-in plays it, the round
    // resumes after the countdown with the craft alive and shielded, and no coins are taken.
    [Fact]
    public void TheVideoContinuePlaysTheAdAndResumesTheRoundForNoCoins()
    {
        using var online = new StandInServer((request, body) => "");   // answers the game's network check
        var game = Play.Start(Play.PastTutorial(), "-internetCheckURL", online.Url);
        game.Run("frames 600");
        game.Run("wait 30");   // a video is offered only 30 s after the level loads
        game.Run("click PlayButton");
        EconomyController.incrementWallet(1000);
        EconomyController.incrementCurrentScore(120);
        string offer = Until(game, "ContinueBanner", "ContinueBannerAd");
        Assert.Contains("text: Continue for free\n  button: ContinueWithAdButton", Play.Panel(offer, "ContinueBannerAd"));
        game.Run("click ContinueWithAdButton");
        game.Run("wait 1");   // the ad stand-in plays the video over a few frames
        string countdown = game.ShowScreen();
        Assert.Null(Play.Panel(countdown, "darkDropAds"));
        Assert.Null(Play.Panel(countdown, "ContinueBanner"));
        Assert.NotNull(Play.Panel(countdown, "ThreeTwoOneCountdown"));
        Assert.False(GameController.instance.player.isDead);
        Assert.True(GameController.instance.player.unbreakable);
        game.Run("wait 3");
        string resumed = game.ShowScreen();
        Assert.Null(Play.Panel(resumed, "ThreeTwoOneCountdown"));
        Assert.Contains("button: PauseButton", resumed);
        Assert.False(GameController.instance.gameIsPaused);
        Assert.Equal(1000, EconomyController.playerWallet());
    }
}
