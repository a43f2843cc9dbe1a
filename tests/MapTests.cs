/*
 * Exercises the map screen, with every test starting from PlayToMap. PlayToMap records star
 * results for the first levels, passes two tutorial scenarios and taps Play. The tests then drive
 * GameRun with script lines (tap, wait, call, drag, pinch) and check scene objects found by path,
 * the camera, and the UserData and MapScene singletons. Each run is disposed by its using
 * declaration.
 */
using System;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class MapTests
{
    /// <summary>
    /// The game taken from the start screen to the map, as Play does, by a player who passed the levels up to
    /// passedDot (with 3, 2, 1... stars) and the map's tutorials.
    /// </summary>
    static GameRun PlayToMap(int passedDot)
    {
        var game = new GameRun();
        // Records a completion for each dot from 1 to passedDot in order, so PlayToMap(3) leaves
        // level 4 as the player's current level.
        for (int dot = 1; dot <= passedDot; dot++)
        {
            LevelLibItem level = LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_USUAL, dot);
            // The grading index cycles 2, 1, 0: dot 1 takes gradingPoints[2], dot 2 takes [1], dot
            // 3 takes [0] and dot 4 takes [2] again. This gives the 3, 2, 1 star pattern the star
            // assertions below rely on.
            UserData.instance.levelStatistics.AddCompletionResult(level, level.gradingPoints[Math.Max(0, 2 - (dot - 1) % 3)]);
        }
        // Both scenarios are marked passed before the Play tap, so the map is built for a player
        // who has finished them.
        UserData.instance.tutorial.PassScenario(1);
        UserData.instance.tutorial.PassScenario(100500);

        // The three seconds of game time give the map scene time to load before the caller
        // inspects it.
        game.Run("tap UI Root/StartScene/ui/playBtn", "wait 3");
        return game;
    }

    [Fact]
    public void TheMapOpensAtTheCurrentLevelWithAPillowForEachLevelOfItsMap()
    {
        using GameRun game = PlayToMap(3);

        // Passing true includes inactive children, so hidden pillows are counted as well.
        Pillow[] pillows = GameObject.Find("MapScene(Clone)/PillowsAndDots/Pillows").GetComponentsInChildren<Pillow>(true);
        int[] mapLevels = ZoneLibrary.instance.GetItem(1).levels.ToArray();
        // Both id lists are sorted, so the order of the pillows under their parent does not
        // matter.
        Assert.Equal(mapLevels.OrderBy(id => id), pillows.Select(p => p.level.id).OrderBy(id => id));

        // After three passed dots the current level is 4.
        Pillow current = pillows.Single(p => p.level.id == 4);
        Assert.Equal(current.transform.localPosition.y, GameObject.Find("MapScene(Clone)/currentLevelLabel").transform.localPosition.y);
        // A precision of 0 compares the camera and pillow coordinates rounded to whole units,
        // which tolerates small float differences from the camera move.
        Assert.Equal(current.transform.localPosition.y, GlobalSceneManager.instance.mainCamera.transform.localPosition.y, 0);
        Assert.Equal(current.transform.localPosition.x, GlobalSceneManager.instance.mainCamera.transform.localPosition.x, 0);
        // Dot 1 was graded with index 2 and dot 2 with index 1, so only dot 1 shows its third
        // star.
        Assert.True(pillows.Single(p => p.level.id == 1).transform.Find("star3").gameObject.activeSelf);
        Assert.False(pillows.Single(p => p.level.id == 2).transform.Find("star3").gameObject.activeSelf);
    }

    [Fact]
    public void OnlyAnOpenLevelOpensTheStartLevelWindow()
    {
        using GameRun game = PlayToMap(3);
        // Windows are instantiated under this panel with a "(Clone)" suffix, hence the StartsWith
        // matches below.
        Transform panel = GameObject.FindGameObjectWithTag("MainUI").transform.Find("Panel");

        // Level 5 lies beyond current level 4, so its tap must open nothing.
        game.Run("tap pillow [5]");
        Assert.Empty(panel.GetComponentsInChildren<Transform>().Where(t => t.name.StartsWith("WindowStartLevel")));

        game.Run("tap pillow [4]");
        Assert.Single(panel.GetComponentsInChildren<Transform>().Where(t => t.name.StartsWith("WindowStartLevel")));
    }

    [Fact]
    public void AfterAWinTheCurrentLevelMarkLeapsToTheNextLevel()
    {
        using GameRun game = PlayToMap(3);
        // Opens level 4, wins it through the play panel's Win call, and closes the win window to
        // go back to the map.
        game.Run("tap pillow [4]", "wait 2", "tap UI Root/Panel/WindowStartLevel(Clone)/buttonsController/playBtn", "wait 6",
                 "call Level/playPanel Win", "wait 5", "tap UI Root/Panel/WindowLevelWin(Clone)/mainPartButtonsController/closeBtn");

        // The mark is seen on the won level's pillow before it lands on the next one.
        bool seenOnWon = false;
        // Steps frames for six seconds of game time, checking each frame whether the mark sits on
        // the won pillow.
        for (float until = Time.time + 6f; Time.time < until; Engine.Frame())
        {
            // Either object can be missing during the scene change, so the check below tests both
            // for null.
            GameObject mark = GameObject.Find("MapScene(Clone)/currentLevelLabel"), won = GameObject.Find("pillow [4]");
            seenOnWon |= mark != null && won != null && mark.transform.localPosition == won.transform.localPosition;
        }
        Assert.True(seenOnWon);
        Assert.Equal(GameObject.Find("pillow [5]").transform.localPosition, GameObject.Find("MapScene(Clone)/currentLevelLabel").transform.localPosition);
        Assert.Equal(5, UserData.instance.iLastLevelOpenedFromMap);
    }

    [Theory]
    [InlineData(3, 9)]
    [InlineData(9, 10)]
    public void TheNextMapButtonLeadsToThePlayersLevelOnTheNextMapOrItsFirst(int passedDot, int levelShown)
    {
        using GameRun game = PlayToMap(passedDot);
        // From eight passed dots on, the map is shown explicitly on zone 1, so the drag starts
        // from the first map in both cases.
        if (passedDot >= 8)
        {
            GlobalSceneManager.instance.ShowMap(1);
            game.Run("wait 3");
        }
        Assert.Null(GameObject.Find("nextMapBtn"));

        // Dragging the map by -300 brings the next-map button into view, and the wait lets it
        // appear before the tap.
        game.Run("drag MapScene(Clone) 0 -300", "wait 1.5", "tap nextMapBtn", "wait 3");

        Assert.Equal(2, MapScene.instance.currentZone.id);
        // With 3 passed, the player is on map 1, so the next map opens at 9. With 9 passed, it
        // opens at the player's level 10.
        Assert.Equal(levelShown, MapScene.toLevelId);
    }

    [Fact]
    public void APinchZoomsTheMapJustEnteredFromALevel()
    {
        using GameRun game = PlayToMap(3);
        // Ends with six more seconds of waiting, so the map has been re-entered from the level
        // before the pinch.
        game.Run("tap pillow [4]", "wait 2", "tap UI Root/Panel/WindowStartLevel(Clone)/buttonsController/playBtn", "wait 6",
                 "call Level/playPanel Win", "wait 5", "tap UI Root/Panel/WindowLevelWin(Clone)/mainPartButtonsController/closeBtn", "wait 6");
        tk2dCamera camera = GlobalSceneManager.instance.mainCamera;
        // The zoom is recorded before the pinch to compare against after it.
        float zoom = camera.ZoomFactor;

        game.Run("pinch 300", "wait 1");

        Assert.NotNull(MapScene.instance);
        Assert.True(camera.ZoomFactor > zoom);
    }
}
