/*
 * Registers all level items and indexes usual, bonus and advertising levels by map dot, then
 * answers lookups and progression queries from those indexes. Init must run first: it registers
 * the items and publishes the static instance. PostLoad then fills the dot maps that FindLevel and
 * GetNextAvailableLevel read. CheckLevelAvailability caps a requested level id using zone and
 * control settings, and GetNextAvailableLevel walks levels in dot order to pick what the player
 * may play after finishing one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LevelLibrary : BaseLibrary
{
    #region Nested classes

    /// <summary>
    /// Sorts levels by ascending dotID by subtracting one dot from the other.
    /// </summary>
    private static Comparison<LevelLibItem> SortComparison = (LevelLibItem foo, LevelLibItem bar) => foo.dotID - bar.dotID;

    #endregion

    #region Constants

    /// <summary>
    /// Number of star grades; LevelLibItem.GetCompleteStarsCount reads this many gradingPoints
    /// entries.
    /// </summary>
    public static int GRADING_COUNT = 3;
    /// <summary>
    /// Caps how many candidates the usual-level search in GetNextAvailableLevel can reject.
    /// </summary>
    public static int SEARCH_NEXT_LEVEL_REPEAT_COUNTER = 20;

    #endregion

    #region Serializable fields

    [SerializeField]
    public List<LevelLibItem> items = new List<LevelLibItem>();

    #endregion

    #region Properties

    public static LevelLibrary instance { get; private set; }

    #endregion

    #region Fields (private)

    private Dictionary<int, LevelLibItem> levelByDot = new Dictionary<int, LevelLibItem>();
    private Dictionary<int, LevelLibItem> bonusLevelByDot = new Dictionary<int, LevelLibItem>();
    private Dictionary<int, LevelLibItem> advLevelByDot = new Dictionary<int, LevelLibItem>();

    #endregion

    #region Methods (public)

    public override void Init()
    {
        Init<LevelLibItem>(this.items);
        instance = this;
    }

    /// <summary>
    /// Each map keeps only the first item seen for a dot, and later items with the same type and
    /// dot are ignored. Items of other types, such as special or replace, are not indexed.
    /// </summary>
    public void PostLoad()
    {
        levelByDot.Clear();
        bonusLevelByDot.Clear();

        foreach (var item in items)
        {
            if(item.isUsualType)
            {
                if (!levelByDot.ContainsKey(item.dotID))
                {
                    levelByDot.Add(item.dotID, item);
                }
            }
            else if(item.isBonusType)
            {
                if (!bonusLevelByDot.ContainsKey(item.dotID))
                {
                    bonusLevelByDot.Add(item.dotID, item);
                }
            }
            else if (item.isAdvType)
            {
               if (!advLevelByDot.ContainsKey(item.dotID)) advLevelByDot.Add(item.dotID, item);
            }

        }
    }

    public LevelLibItem GetItem(int id)
    {
        return (LevelLibItem)GetBaseItem(id);   
    }

    /// <summary>
    /// Returns null for any type other than usual, bonus or advertising, or when no level of that
    /// type sits on dotID.
    /// </summary>
    public LevelLibItem FindLevel(string type, int dotID) 
    {
        LevelLibItem level = null;
        if(type == LevelLibItem.TYPE_USUAL)
        {
            levelByDot.TryGetValue(dotID, out level);
        }
        if(type == LevelLibItem.TYPE_BONUS)
        {
            bonusLevelByDot.TryGetValue(dotID, out level);
        }
        if (type == LevelLibItem.TYPE_ADV)
        {
            advLevelByDot.TryGetValue(dotID, out level);
        }
        
        return level;
    }

    /// <summary>
    /// Clamps a requested level id in two steps. First it is capped at the highest usual level id
    /// of the last available zone, when that id is non-negative. Then, when
    /// Controls.instance.level_design is above 1, it is capped at the id of the usual level on dot
    /// level_design - 1. For a request of 40, a zone maximum of 30 and id 25 on that dot, the
    /// result is 25.
    /// </summary>
    public int CheckLevelAvailability(int levelId)
    {
        int resultId = levelId;

        ZoneLibItem lastAvailablePool = ZoneLibrary.instance.GetLastAvailableZone();
        if(lastAvailablePool != null) 
        {
            int lastAvailableLvlId = lastAvailablePool.GetMaxUsualLevelId();
            if(lastAvailableLvlId >= 0 && resultId > lastAvailableLvlId) resultId = lastAvailableLvlId;
        }
        if(Controls.instance.level_design > 1)
        {
            int maxDotId = LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_USUAL, Controls.instance.level_design-1).id;
            if(resultId > maxDotId) resultId = maxDotId;
        }
        return resultId;
    }

    public LevelLibItem GetNextAvailableLevel(LevelLibItem completedLevel) 
    {
        // Usual levels are searched only among those indexed in levelByDot, so PostLoad must have
        // run first.
        if (completedLevel.isUsualType) 
        {
            int repeatCounter = SEARCH_NEXT_LEVEL_REPEAT_COUNTER;
            List<LevelLibItem> sortedLevels = new List<LevelLibItem>();
            foreach (var libLevelPair in levelByDot)
            {
                sortedLevels.Add(libLevelPair.Value);
            }
            // Any usual level with a dot shared by an earlier level is absent from levelByDot, so
            // the search starts at the level that holds the completed level's dot.
            sortedLevels.Sort(SortComparison);
            LevelLibItem currentLevel = sortedLevels.Find(l=>l.dotID == completedLevel.dotID);
            int currentLvlIndex = sortedLevels.IndexOf(currentLevel);
            int length = sortedLevels.Count - currentLvlIndex;
            List<LevelLibItem> availableLevels = sortedLevels.GetRange(currentLvlIndex, length);
            foreach (LevelLibItem level in availableLevels)
            {
                // A later level qualifies if the player already has statistics for it, or if it is
                // exactly the next dot of the same type and the player meets its needs.
                if (level.dotID > completedLevel.dotID) 
                {
                    if (UserData.instance.levelStatistics.GetStatistics(level.id) != null ||
                        (FindLevel(completedLevel.type, completedLevel.dotID + 1) == level &&
                        level.needs.TestIsPlayerMeets(UserData.instance))) 
                    {
                        return level;
                    }
                    // Each rejected candidate uses up one step. After 20 rejections, the next
                    // rejection ends the search, so at most 21 levels past the completed one are
                    // checked.
                    if (repeatCounter > 0)
                    {
                        repeatCounter--;
                    }
                    else 
                    {
                        break;
                    }
                }
            }

        }
        else if(completedLevel.isAdvType)
        {
            // Advertising levels are searched only within the zone that contains the completed
            // level, sorted by dot.
            List<LevelLibItem> sortedLevels = new List<LevelLibItem>();
            ZoneLibItem zone = ZoneLibrary.instance.GetByLevel(completedLevel.id);
            if(zone == null) {
                Debug.LogError("Can't find zone for level " + completedLevel.id); 
                return null;
            }
            foreach(int lvlID in zone.levels)
            {
                sortedLevels.Add(instance.GetItem(lvlID));
            }
            sortedLevels.Sort(SortComparison);
            int currentLvlIndex = sortedLevels.IndexOf(completedLevel);
            int length = sortedLevels.Count - currentLvlIndex;
            List<LevelLibItem> availableLevels = sortedLevels.GetRange(currentLvlIndex, length);
            foreach(LevelLibItem level in availableLevels) 
            {
                // Unlike the usual branch, any later level whose needs are met qualifies, not only
                // the next dot, and there is no cap on candidates.
                if(level.dotID > completedLevel.dotID)
                {
                    if(UserData.instance.levelStatistics.GetStatistics(level.id) != null ||
                        level.needs.TestIsPlayerMeets(UserData.instance))
                    {
                        return level;
                    }
                }
            }
        }

        // Reached for other level types, or when no candidate qualifies.
        return null;
    }
    #endregion
}
