/*
 * Launches the game through the BootTests helpers and drives windows with console taps and key
 * presses, stepping the engine a fixed number of frames between steps. The tests check that escape
 * closes only the topmost window and removes the curtain with the last one. They also check that
 * each window callback fires once however many escapes follow, and that the orientation lock is
 * still off after a second launch.
 */
using System.Collections.Generic;
using System.IO;
using StandIn;
using UnityEngine;
using Xunit;

public class WindowsTests
{
    static void Console(string command)
    {
        GameConsole.Execute(command, TextWriter.Null);
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    [Fact]
    public void BackClosesOnlyTheTopWindowAndTheCurtainGoesWithTheLast()
    {
        BootTests.NewDevice(false);
        BootTests.Launch();
        // A player past the tutorials, so the map takes the back key.
        for (int scenario = 0; scenario < 40; scenario++)
        {
            UserData.instance.tutorial.PassScenario(scenario);
        }
        UserData.instance.tutorial.PassScenario(100500);
        Console("tap UI Root/StartScene/ui/playBtn");
        // Fails here if the map scene and its MapUI never appear.
        Assert.True(BootTests.RunUntil(() => GlobalSceneManager.instance.IsMapScene() && GameObject.Find("MapUI") != null));
        Frames(30);

        WindowsManager.instance.ShowSettings();
        Frames(10);
        Console("tap notificationsBtn");
        Frames(10);
        // Settings plus the notifications window opened from it; settings is faded to alpha 0
        // beneath the top window.
        Assert.Equal(2, WindowsManager.instance.GetOpenWindowsCount());
        UIPanel settings = GameObject.Find("WindowSettings(Clone)").GetComponent<UIPanel>();
        Assert.Equal(0f, settings.alpha);

        // First escape: only notifications closes, settings is shown again, and the curtain stays.
        Console("key escape");
        Frames(10);

        Assert.Null(GameObject.Find("WindowNotifications(Clone)"));
        Assert.Equal(1f, settings.alpha);
        Assert.NotNull(GameObject.Find("curtainPrefab(Clone)"));

        Console("key escape");
        Frames(10);

        // The second escape closes the last window; the curtain goes and hiderCounter is back to
        // 0.
        Assert.Equal(0, WindowsManager.instance.GetOpenWindowsCount());
        Assert.Null(GameObject.Find("WindowSettings(Clone)"));
        Assert.Null(GameObject.Find("curtainPrefab(Clone)"));
        Assert.Equal(0, WindowsManager.instance.hiderCounter);
    }

    [Fact]
    public void AConfirmAnswersItsCallbackOnceYesOnOkNoOnEscape()
    {
        BootTests.NewDevice(false);
        BootTests.Launch();
        var answers = new List<bool>();

        WindowsManager.instance.ShowConfirm("", "?", answers.Add);
        Frames(10);
        // Ok and escape in the same frame: the answers stay a single true.
        Console("tap okBtn");
        Console("key escape");
        Frames(10);
        Assert.Equal(new[] { true }, answers);

        WindowsManager.instance.ShowConfirm("", "?", answers.Add);
        Frames(10);
        // Two escapes give a single false, and no alert window is left.
        Console("key escape");
        Console("key escape");
        Frames(10);
        Assert.Equal(new[] { true, false }, answers);
        Assert.Null(GameObject.Find("WindowAlert(Clone)"));
    }

    [Fact]
    public void AWindowClosedByItsButtonAnswersNoLaterEscape()
    {
        BootTests.NewDevice(false);
        BootTests.Launch();
        int answers = 0;

        WindowsManager.instance.ShowRewardInformer(new List<BaseDropItem>(), () => answers++);
        Frames(10);
        Console("tap _continueBtn");
        Frames(10);
        WindowsManager.instance.ShowIntegrationPopup(new IntegrationWindowData { reward = new List<BoostDropItem>(), closeButtonCallback = () => answers++ });
        Frames(10);
        Console("tap _closeBtn");
        Frames(10);
        Console("key escape");
        Frames(10);
        // One answer for each window closed by its button; the later escape adds none.
        Assert.Equal(2, answers);
    }

    [Fact]
    public void TheOrientationLockStaysSetAfterARestart()
    {
        BootTests.NewDevice(false);
        BootTests.Launch();
        Assert.True(BootTests.RunUntil(() => GameObject.Find("UI Root/StartScene/ui/startUI") != null));
        Console("tap UI Root/StartScene/ui/settingsBtn");
        Frames(10);
        Assert.NotNull(GameObject.Find("lockOrientationBtn/on"));

        // The lock starts on, and one tap turns it off at once.
        Console("tap lockOrientationBtn");
        Assert.NotNull(GameObject.Find("lockOrientationBtn/off"));

        // Launched again without a new device, so the saved settings carry over; the saved
        // orientation reads Portrait.
        BootTests.Launch();
        Assert.True(BootTests.RunUntil(() => GameObject.Find("UI Root/StartScene/ui/startUI") != null));
        Console("tap UI Root/StartScene/ui/settingsBtn");
        Frames(10);

        Assert.NotNull(GameObject.Find("lockOrientationBtn/off"));
        Assert.Null(GameObject.Find("lockOrientationBtn/on"));
        Assert.Equal(ScreenOrientation.Portrait, SettingsManager.GetScreenOrientationFromSave());
    }
}
