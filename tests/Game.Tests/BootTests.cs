using Xunit;

// The splash loads the main scene, which boots to the tutorial on a first start and to the hangar after.
public class BootTests
{
    [Fact]
    public void AFirstStartPlaysTheTutorialAndTheNextStartShowsTheHangarWithTheSavedPilot()
    {
        string dir = Fresh.Engine();
        var first = Play.Start(dir);
        first.Run("frames 120");
        Assert.Equal("", first.ShowScreen());   // the splash: no panel yet
        first.Run("frames 480");
        string tutorial = first.ShowScreen();
        Assert.Contains("[GameTouchControlPanel]", tutorial);
        Assert.Contains("button: PauseButton", tutorial);
        Assert.DoesNotContain("button: PlayButton", tutorial);

        first.Run("quit");
        string hangar = Play.Run(dir, "frames 600\nscreen\nprefs");
        Assert.Contains("button: PlayButton", hangar);
        Assert.Contains("button: PilotButton", hangar);
        Assert.Contains("pilot: goodguy_cat_shooty", hangar);
        Assert.Contains("\"hasseentutorial\":\"YES\"", hangar);
    }
}
