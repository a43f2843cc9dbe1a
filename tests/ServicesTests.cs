/*
 * Covers two platform services. The first test captures the URL the support button opens from what
 * the native call writes to Console.Error. The second checks a cloud save made on pause by a
 * signed-in run and restored by a later run that signs in.
 */
using System;
using System.IO;
using Garmerel.Native.Crossplatform;
using StandIn;
using UnityEngine;
using Xunit;

public class ServicesTests
{
    [Fact]
    public void TheSupportButtonOpensTheSupportPageWithThePlayersValues()
    {
        using var game = new GameRun();
        game.Run("tap UI Root/StartScene/ui/settingsBtn", "wait 1");
        var log = new StringWriter();
        TextWriter error = Console.Error;
        // Console.Error is redirected only around the tap and restored in finally, so output from
        // other runs is not captured.
        Console.SetError(log);
        try { game.Run("tap UI Root/Panel/WindowSettings(Clone)/appErrorBtn", "wait 1"); }
        finally { Console.SetError(error); }

        // The expected URL carries the device's unique id as its platformId.
        Assert.Contains("[android] unity.pfplugins.com.webview.WebViewDelegate.OpenUrl(http://support.example/site/support.index/?locale=ru&platformId="
            + SharedPrefs.UniqueId + "&platform=andFB&project=indikot&device=StandIn Phone&build=1.0&mobile=1)", log.ToString());
    }

    [Fact]
    public void WhatAnAccountSavesToTheCloudOnPauseIsRestoredWhenItSignsInOnAnotherDevice()
    {
        // A fresh folder per run keeps earlier cloud saves out of the test.
        string cloud = Path.Combine(Path.GetTempPath(), "cloud-tests-" + Guid.NewGuid().ToString("N"));
        using (var first = new GameRun(signIn: true))
        {
            Settings.Set("cloud_path", cloud);
            UserData.instance.money.SetCount("currency2", 777);
            UserData.instance.boosts[1] = 3;
            UserData.instance.dailyBonusGrade = 2;
            // Pausing is what writes the values to the cloud folder. Disposing the run then ends
            // the first session.
            first.Run("pause");
        }

        using var second = new GameRun();
        Settings.Set("cloud_path", cloud);
        // The second run starts signed out. The tap on the social button signs in, and the cloud
        // window's button restores the save.
        second.Run("tap UI Root/StartScene/ui/socialBtn", "wait 8", "tap UI Root/Panel/WindowCloud(Clone)/cloudBtn", "wait 3");

        Assert.Equal((777, 3, 2), (UserData.instance.money.GetCount("currency2"), UserData.instance.boosts[1], UserData.instance.dailyBonusGrade));
        Assert.True(UserData.instance.isCloudAuthSynced);
    }
}
