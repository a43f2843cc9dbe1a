/*
 * Checks that OrientationController raises its portrait event once for the starting orientation
 * and its landscape event only after Screen.orientation changes.
 */
using UnityEngine;
using StandIn;
using Xunit;

public class OrientationControllerTests
{
    [Fact]
    public void FiresOnceAtStartThenOnlyWhenTheScreenTurns()
    {
        Engine.Reset();
        Screen.orientation = ScreenOrientation.Portrait;
        var controller = new GameObject("UI").AddComponent<OrientationController>();
        int portrait = 0, landscape = 0;
        controller.ToPortraitEvent += (s, e) => portrait++;
        controller.ToLandscapeEvent += (s, e) => landscape++;

        Engine.Frame();
        // A second unchanged frame shows the portrait event is not repeated.
        Engine.Frame();
        Assert.Equal((1, 0), (portrait, landscape));

        Screen.orientation = ScreenOrientation.LandscapeLeft;
        Engine.Frame();
        Engine.Frame();
        Assert.Equal((1, 1), (portrait, landscape));
        Assert.True(controller.IsLandscape());
    }
}
