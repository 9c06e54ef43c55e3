/*
 * Plays the hangar's options panel, the credits and the quit flow, checking the saved preferences
 * and what the panel shows after a restart. Toggles are set by clicking named buttons, and the
 * sensitivity slider by keyboard navigation under the desktop flag. The quit tests read
 * game.Finished, which must stay false until the confirmation's Yes is clicked.
 */
using Xunit;

// The options panel, credits and quitting, played from the hangar.
public class OptionsTests
{
    [Fact]
    public void OptionsChosenInTheHangarAreSavedAndShownAgainAfterARestart()
    {
        string dir = Play.PastTutorial();
        // By keys (the desktop's): the first focuses the panel's first control, nine more go down the shown ones to the slider.
        string changed = Play.Run(dir, "frames 600\nclick options\nframes 30\nclick SoundOnButton\nclick ShakeOnButton\n"
            + "click RelativeControlButton\nclick ExplosionsHighButton\nclick ExplosionsMediumButton\n"
            + string.Concat(System.Linq.Enumerable.Repeat("key DownArrow\n", 10)) + "key LeftArrow\nframes 5\npause\nprefs", "--desktop");
        // Integer prefs appear as tab-separated lines of type, key and value. The sensitivity is
        // checked in its quoted key and value form instead.
        Assert.Contains("i\tSoundEnabled\t0", changed);
        Assert.Contains("i\tCameraShakeEnabled\t0", changed);
        Assert.Contains("i\tDirectControl\t0", changed);
        Assert.Contains("i\tExplosionQuality\t0", changed);
        Assert.Contains("\"controllersensitivity\":\"0.9\"", changed);

        // A new run on the same folder, so this panel is built from the saved values alone.
        string options = Play.Run(dir, "frames 600\nclick options\nframes 30\nscreen");
        // Each toggle shows the button for its current state, so the saved off states bring up the
        // Off buttons and not the On ones.
        Assert.Contains("button: SoundOffButton", options);
        Assert.Contains("button: ShakeOffButton", options);
        Assert.Contains("button: DirectControlButton", options);
        Assert.Contains("button: ExplosionsLowButton", options);
        Assert.DoesNotContain("button: SoundOnButton", options);
        Assert.DoesNotContain("button: ExplosionsHighButton", options);
        Assert.DoesNotContain("GoldMode", options);   // the code keeps the gold mode banner hidden
    }

    [Fact]
    public void CreditsShowAndTheQuitButtonQuitsOnlyAfterTheConfirmation()
    {
        string dir = Play.PastTutorial();
        var game = Play.Start(dir);
        game.Run("frames 600");
        game.Run("click options");
        game.Run("frames 30");
        game.Run("click CreditsButton");
        game.Run("frames 60");
        string credits = game.ShowScreen();
        // The message argument prints the whole screen dump when the credits text isn't the
        // panel's first line.
        Assert.True(credits.Contains("[CreditsPanel]\n  text: Credits"), credits);
        // The credits replace the options panel instead of stacking over it.
        Assert.DoesNotContain("[OptionsPanel]", credits);

        game.Run("click creditsCloseButton");
        game.Run("frames 30");
        game.Run("click QuitButton");
        game.Run("frames 30");
        Assert.Contains("[QuitConfirmationPanel]\n  text: Quit the game?", game.ShowScreen());
        game.Run("click NoButton");
        game.Run("frames 30");
        // No closes the confirmation and keeps the game running.
        Assert.DoesNotContain("[QuitConfirmationPanel]", game.ShowScreen());
        Assert.False(game.Finished);

        game.Run("click QuitButton");
        game.Run("frames 30");
        game.Run("click YesButton");
        // Finished is set by the Yes click itself, with no frames run after it.
        Assert.True(game.Finished);
    }

    // On the desktop build, Esc in the hangar (its quit panel showing) asks to quit; yes quits.
    [Fact]
    public void EscInTheDesktopHangarAsksToQuit()
    {
        // The Esc handling is checked on the desktop path, so the flag is passed at start.
        var game = Play.Start(Play.PastTutorial(), "--desktop");
        game.Run("frames 600");
        game.Run("key Escape");
        game.Run("frames 30");
        Assert.Contains("[QuitConfirmationPanel]\n  text: Quit the game?", game.ShowScreen());
        Assert.False(game.Finished);
        game.Run("click YesButton");
        Assert.True(game.Finished);
    }
}
