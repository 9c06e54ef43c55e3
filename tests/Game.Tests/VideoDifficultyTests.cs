/*
 * Plays the desktop video options, the QA view toggle and the difficulty choice from the hangar,
 * then checks the screen dumps and saved prefs. A second start on the same directory then shows
 * the engine and controller state that the saved values restore at boot.
 */
using UnityEngine;
using Xunit;

// The desktop build's video and view options, and choosing the difficulty, played from the hangar.
public class VideoDifficultyTests
{
    /// <summary>
    /// Shared prefix: boots into the hangar, opens options and then video options, and leaves
    /// frames for each panel to come up.
    /// </summary>
    const string OpenVideo = "frames 600\nclick options\nframes 30\nclick VideoOptionsButton\nframes 60\n";

    [Fact]
    public void VideoOptionsAreAppliedThroughTheScreenAndQualitySettingsAndReappliedAtBoot()
    {
        string dir = Play.PastTutorial();
        // The panel's navigation: the first key focuses the resolution slider, left/right move the focused slider.
        string applied = Play.Run(dir, OpenVideo + "key RightArrow\nkey RightArrow\nclick FullscreenOffButton\n"
            + "key DownArrow\nkey RightArrow\nkey RightArrow\nclick VSyncOffButton\nframes 5\nclick ApplyButton\nframes 5\n"
            + "click LanguageBack\nframes 30\nclick VideoOptionsButton\nframes 60\nscreen\n"
            + "click LanguageBack\nframes 30\nclick DebugOptionsButton\nframes 30\nclick WidescreenButton\nframes 5\nscreen\nprefs",
            "--desktop", "-showQAPanel", "YES");   // the view toggle is among the QA build's debug options
        // Shown again, the panel reads the window from the engine's Screen.
        Assert.Contains("text: Resolution is 1366*768\n  text: Fullscreen is off\n  text: Antialiasing is 4x\n  text: vSync is off\n", applied);
        // After Apply, the button stays off until a setting changes again.
        Assert.Contains("button: ApplyButton (off)", applied);
        // The saved Antialiasing value of 2 shows as 4x on the panel and comes back at the next
        // boot as QualitySettings.antiAliasing 4.
        Assert.Contains("i\tAntialiasing\t2", applied);
        Assert.Contains("i\tvSync\t0", applied);
        Assert.Contains("i\tfullWidescreenMode\t0", applied);
        Assert.Contains("text: Switch to full widescreen", Play.Panel(applied, "DebugOptionsPanel"));   // the toggle names what it does next

        // A second start on the same directory reads the saved prefs at boot.
        var game = Play.Start(dir, "--desktop");
        game.Run("frames 600");
        Assert.Equal(4, QualitySettings.antiAliasing);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.True(Cockpit.visible);   // the cockpit view was chosen
        game.Run("click options");
        game.Run("frames 30");
        game.Run("click VideoOptionsButton");
        game.Run("frames 60");
        game.Run("click VSyncOnButton");
        game.Run("click LanguageBack");
        game.Run("frames 30");
        Assert.Contains("[UnappliedVideoOptionsPanel]", game.ShowScreen());   // unapplied changes: the prompt, not the options
    }

    [Fact]
    public void TheDifficultyChosenFromTheListOrTheDetailPageSetsTheLevelsSettingsAndIsSaved()
    {
        string dir = Play.PastTutorial();
        // Picks Hard from the list, then Extreme, opens its detail page, steps back three times to
        // Chilled and sets it.
        string chosen = Play.Run(dir, "frames 600\nclick options\nframes 30\nclick DifficultyHardButton\nframes 60\nscreen\n"
            + "click ExtremeButton\nframes 5\nscreen\nclick ExtremeDetailButton\nframes 30\nscreen\n"
            + "click PrevButton\nclick PrevButton\nclick PrevButton\nframes 5\nscreen\nclick SetButton\nframes 60\nscreen\nprefs");
        Assert.Contains("[DifficultyPanel]\n  text: Difficulty\n  text: Chilled\n  text: Normal\n  text: Hard\n  text: Furious\n"
            + "  text: Hard\n  text: Hard: 10 bonus tickets\n", chosen);
        Assert.Contains("  text: Furious\n  text: Furious: 20 bonus tickets\n", chosen);
        // On the detail page, Next is off for the last level and Prev is off for the first.
        Assert.Contains("[DifficultyDetailPanel]\n  text: Furious\n  text: Furious: 20 bonus tickets\n  text: Yes\n  button: PrevButton\n  button: NextButton (off)\n", chosen);
        Assert.Contains("[DifficultyDetailPanel]\n  text: Chilled\n  text: Chilled: 0 bonus tickets\n  text: Yes\n  button: PrevButton (off)\n  button: NextButton\n", chosen);
        Assert.Contains("button: DifficultyEasyButton", chosen);
        // Chilled is saved as difficulty level 0 and comes back as Easy at the next boot.
        Assert.Contains("\"difficultylevel\":\"0\"", chosen);

        var game = Play.Start(dir);
        game.Run("frames 600");
        Assert.Equal(DifficultyLevel.Easy, DifficultyController.instance.currentDifficulty);
        Assert.Equal(1.0f, GameController.instance.GetGamePlaySpeed());
        Assert.Equal(1.4f, DifficultyController.instance.shotDelayMultiplier());
        Assert.Equal(0.5f, DifficultyController.instance.experienceMultiplier());
    }
}
