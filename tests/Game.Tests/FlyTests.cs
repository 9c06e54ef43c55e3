using UnityEngine;
using Xunit;

// A finger on the touch panel flies the craft.
public class FlyTests
{
    [Fact]
    public void DraggingAFingerAcrossTheScreenFliesTheCraftAfterIt()
    {
        var game = Play.Start(Fresh.Engine());
        game.Run("frames 300");   // the tutorial round is under way
        var craft = Object.FindObjectOfType<PlayerController>().transform;
        float before = craft.position.x;

        game.Run("touch 0.5 0.3");
        game.Run("drag 0.9 0.3");
        game.Run("frames 60");
        float right = craft.position.x;
        game.Run("drag 0.1 0.3");
        game.Run("frames 60");
        float left = craft.position.x;
        game.Run("drag 0.5 1");   // dragged to the top, the craft stays on screen
        game.Run("frames 120");
        float top = Camera.main.WorldToViewportPoint(craft.position).y;
        game.Run("lift");

        Assert.True(right > before + 0.5f);
        Assert.True(left < right - 0.5f);
        Assert.True(top < 1f, "above the top: " + top);
    }
}
