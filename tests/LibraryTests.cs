/*
 * Checks the libraries built from the shipped library file: level, zone and map look-ups, parsed
 * level conditions, localized strings with plural forms and macros, and that a failed download
 * leaves the built library in place. BuildShipped resets the engine, walks up to the folder
 * holding Game.sln, points resources at its src folder and sets the system language before
 * building, so each test starts from a fresh build.
 */
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class LibraryTests
{
    /// <summary>
    /// The libraries built from the library file the game ships, in the given system language.
    /// </summary>
    static void BuildShipped(string language = "Russian")
    {
        Engine.Reset();
        string dir = Directory.GetCurrentDirectory();
        while (!File.Exists(Path.Combine(dir, "Game.sln")))
        {
            dir = Path.GetDirectoryName(dir);
        }
        Settings.Set("resources_path", Path.Combine(dir, "src", "Resources"));
        Settings.Set("language", language);
        LibraryManager.instance.CreateLibrary(null);
    }

    [Fact]
    public void TheShippedLibraryGivesWhatTheCallersLookUp()
    {
        BuildShipped();

        // Dot 1 of the bonus track is id 101, and adventure levels are found by their own id, here
        // 201.
        Assert.Equal(1, LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_USUAL, 1).id);
        Assert.Equal(101, LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_BONUS, 1).id);
        Assert.Equal(201, LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_ADV, 201).id);
        Assert.Equal(2, ZoneLibrary.instance.GetByLevel(9).id);
        Assert.Equal(2, MapLibrary.instance.GetByOrder(2).id);
        // Map order 0 gives no map.
        Assert.Null(MapLibrary.instance.GetByOrder(0));
        Assert.Equal(8, MapLibrary.instance.GetItem(99).id);

        // A level's board is its field moved to row 0, column 0.
        LevelLibItem level = LevelLibrary.instance.GetItem(3);
        Assert.Equal(0, level.cells.Min(cell => cell.row));
        Assert.Equal(0, level.cells.Min(cell => cell.col));
        // The highest row index equals rowCount - 1, so rows span 0 to rowCount - 1.
        Assert.Equal(level.rowCount - 1, level.cells.Max(cell => cell.row));
    }

    [Fact]
    public void ConditionsAreParsedFromALevel()
    {
        BuildShipped();

        // Condition 3 of level 1 is a colour goal: colour 1, count 15.
        ColorLevelCondition color = (ColorLevelCondition)LevelLibrary.instance.GetItem(1).FindCondition(3);
        Assert.Equal((1, 15), (color.id, color.value));

        LevelConditions combos = LevelLibrary.instance.GetItem(6).conditions;
        // Level 6 has four combo goals; the fourth is the line of five, and the first counts 3
        // combos.
        Assert.Equal(4, combos.combo.Count);
        Assert.Equal("lineOfFive", combos.combo[3].localeName);
        Assert.Equal(3, combos.combo[0].comboCount);
    }

    [Fact]
    public void StringsComeInThePlayersLanguageWithTheirPluralFormsAndMacros()
    {
        BuildShipped();
        string turns = "window-start-level-description-turns";
        // The same key takes a different plural form for each of the counts 1, 3 and 5.
        Assert.Equal("Выполни задания уровня за 1 ход", LocaleManager.instance.GetItem(turns, "{restriction_count}", 1));
        Assert.Equal("Выполни задания уровня за 3 хода", LocaleManager.instance.GetItem(turns, "{restriction_count}", 3));
        Assert.Equal("Выполни задания уровня за 5 ходов", LocaleManager.instance.GetItem(turns, "{restriction_count}", 5));
        // An unknown key gives the text Undefined.
        Assert.Equal("Undefined", LocaleManager.instance.GetItem("no-such-key"));

        // With sex set to 1, the macro takes the first of the bracketed forms.
        UserData.instance.sex = "1";
        Assert.Equal("Уровень 7: она прошла",
            LocaleManager.instance.ReplaceMacrosItem("Уровень {level.num}: {user.sex:sex}[она|он] прошла", new[] { "{level.num}", "7" }));

        // Rebuilding in English switches the strings to that language.
        BuildShipped("English");
        Assert.Equal("Complete the level goals in 1 move", LocaleManager.instance.GetItem(turns, "{restriction_count}", 1));
    }

    [Fact]
    public void AFailedDownloadKeepsTheBuiltInLibrary()
    {
        BuildShipped();
        LevelLibrary builtIn = LevelLibrary.instance;
        bool calledBack = false;

        // The download fails; after one frame the callback has run and the level library is still
        // the same built-in object.
        LibraryManager.instance.UpdateLibrary("http://127.0.0.1:9/library.json", () => calledBack = true);
        Engine.Frame();

        Assert.True(calledBack);
        Assert.Same(builtIn, LevelLibrary.instance);
    }
}
