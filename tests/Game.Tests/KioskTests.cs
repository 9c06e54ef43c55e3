using UnityEngine;
using Xunit;

// Attract mode and the kiosk build (-ispaxdemo YES), the demo build (-isappstoredemo YES).
public class KioskTests
{
    [Fact]
    public void AnIdleKioskPlaysARoundByItselfAndAKeyStopsIt()
    {
        var kiosk = Play.Start(Fresh.Engine(), "-ispaxdemo", "YES");
        kiosk.Run("frames 600");
        Assert.Equal(Color.clear, GameObject.Find("FitoutTopButtons/options").GetComponent<UnityEngine.UI.Image>().color);   // for the staff only
        kiosk.Run("frames 1500");   // the autoplayer may first try another hangar button (a loot draw)
        Assert.Contains("button: PauseButton", kiosk.ShowScreen());   // a round nobody started
        Assert.True(AttractMode.started);
        Assert.True(AttractMode.instance.autoPlayer.gameObject.activeSelf);
        kiosk.Run("key Space");
        Assert.False(AttractMode.started);
        Assert.False(AttractMode.instance.autoPlayer.gameObject.activeSelf);
    }

    [Fact]
    public void TheKioskStartButtonStartsTheRoundAndAGameOverShowsThePhotoThenTheMerch()
    {
        // The cabinet's fire button (an arcade key) presses the start button the kiosk keeps selected.
        string run = Play.Run(Fresh.Engine(), "frames 660\nscreen\nkey LeftControl\nframes 60\nscreen\n" +
            "hold Space\nframes 1500\nscreen\nrelease Space\nclick Restart\nframes 60\nscreen", "-ispaxdemo", "YES");
        string[] screens = run.Split("[Player]");   // each screen ends with the player's pilot
        Assert.Equal(5, screens.Length);
        string hangar = screens[0], over = screens[2], merch = screens[3];
        Assert.Contains("button: StartGameButton", hangar);
        Assert.DoesNotContain("[WhatsNewPanel]", hangar);               // cancelled in the kiosk
        Assert.Contains("button: PauseButton", screens[1]);
        Assert.Contains("[GameOverMenu]", over);
        Assert.Contains("[DeathPolaroidBanner]", over);
        Assert.DoesNotContain("[ContinueBanner", over);                 // no continues
        Assert.DoesNotContain("text: Share", over);                     // the menu's share button is off
        Assert.DoesNotContain("button: share", over);                   // and the polaroid's
        Assert.Contains("[MerchAdPanel]", merch);
        Assert.DoesNotContain("[DeathPolaroidBanner]", merch);
    }

    [Fact]
    public void TheDemoBuildSkipsTheTutorialGrantsCoinsAndUnlocksAndShowsItsBanner()
    {
        string dir = Fresh.Engine();
        var demo = Play.Start(dir, "-isappstoredemo", "YES", "-goodguy_cat_shooty_url", "example.test/cat");
        demo.Run("frames 600");
        string hangar = demo.ShowScreen();
        Assert.Contains("button: PlayButton", hangar);                  // the tutorial skipped
        Assert.Contains("button: DailyMissionsOfflineButton\n", hangar);   // no internet
        Assert.Equal("Demo version", GameObject.Find("DemoAnnounce/DemoText").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(EconomyController.itemIsUnlocked("goodguy_space_dog"));
        string prefs = demo.Prefs();
        Assert.Contains("\"playerwallet\":\"500\"", prefs);
        Assert.Contains("\"hasseentutorial\":\"YES\"", prefs);
        demo.Run("click PilotButton");
        demo.Run("frames 60");
        Assert.DoesNotContain("LinkButton", demo.ShowScreen());   // no pilot links in the demo build
    }
}
