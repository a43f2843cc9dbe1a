/*
 * Tracks the player's per-level statistics keyed by level id in dict, along with the level to play
 * next (currentLevel) and the last usual level passed. Data comes from the server format through
 * Load or from a local save through LoadFromSave, which then pushes currentLevel forward through
 * CheckCurrentLevel. LoadLastPassedAndCurrentLevels rebuilds both levels from dict alone. Each
 * completion goes through AddCompletionResult, which updates dict, may advance currentLevel, and
 * queues the record in levelsForSynchronize until ClearLevelsForSync empties it. Progress between
 * levels is ordered by the library's dotID, not by level id, so LevelLibrary must be loaded first.
 */
using Newtonsoft.Json.Linq;
using PFExtensions;
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelStatisticsData
{
    public readonly Dictionary<int, CompletedLevelStatisticsStruct> dict = new Dictionary<int, CompletedLevelStatisticsStruct>();
    /// <summary>
    /// AddCompletionResult adds a record here on every completion. The same object can appear
    /// several times if a level is completed repeatedly before the list is cleared.
    /// </summary>
    public readonly List<CompletedLevelStatisticsStruct> levelsForSynchronize = new List<CompletedLevelStatisticsStruct>();
    public readonly Dictionary<int, CompletedLevelStatisticsStruct> levels = new Dictionary<int, CompletedLevelStatisticsStruct>();

    public LevelStatisticsData()
    {
        currentLevel = 1;
    }

    public int currentLevel { get; set; }
    public int lastPassedLevel { get; set; }

    public void Load(JToken source)
    {
        foreach (JToken info in source)
        {
            CompletedLevelStatisticsStruct levelInfo = new CompletedLevelStatisticsStruct();
            levelInfo.Load(info);
            // Entries whose id failed to parse (level 0) are skipped. A later entry for the same
            // level replaces an earlier one.
            if (levelInfo.level == 0)
            {
                continue;
            }
            if (!dict.ContainsKey(levelInfo.level))
            {
                dict.Add(levelInfo.level, levelInfo);
            }
            else
            {
                dict[levelInfo.level] = levelInfo;
            }
        }
    }

    public void LoadFromSave(JToken source)
    {
        int current = Convert.ToInt32(source["currentLevel"]);
        Debug.LogWarning("CURRENT LEVEL FROM LoadFromSave =" + current);
        currentLevel = current;
        lastPassedLevel = Convert.ToInt32(source["lastPassedLevel"]);
        JToken lastData = source["lastData"];        
        // lastData is parsed again from its text form, so this works whether it was stored as a
        // nested object or as a JSON string.
        JObject jsonData = JObject.Parse(lastData.ToString());
        foreach (KeyValuePair<string, JToken> obj in jsonData)
        {
            // Keys are level ids written as strings by ToJson. Each entry replaces any existing
            // record for that id.
            int levelId = Convert.ToInt32(obj.Key);
            CompletedLevelStatisticsStruct levelStat = new CompletedLevelStatisticsStruct();
            levelStat.LoadFromSave(obj.Value);
            dict[levelId] = levelStat;
        }
        CheckCurrentLevel();
    }
    /// <summary>
    /// Moves currentLevel forward, never back, to the usual level one dot after the highest usual
    /// dot found in dict. Example: dict holds usual levels at dots 3 and 7 and currentLevel is at
    /// dot 5. The descending sort puts 7 first and the level at dot 8 is looked up. If it exists,
    /// currentLevel becomes its id and lastPassedLevel becomes the id of the level at dot 7. If it
    /// does not exist, the target stays at dot 7.
    /// </summary>
    private void CheckCurrentLevel()
    {
        Debug.Log("CheckCurrentLevel before LoadFromSave");
        List<int> list = new List<int>();
        List<string> errLevels = new List<string>();
        foreach (int item in dict.Keys)
        {
            try
            {
                if (LevelLibrary.instance.GetItem(item).isUsualType)
                {
                    list.Add(LevelLibrary.instance.GetItem(item).dotID);

                }
            }
            catch(Exception)
            {
                // Levels whose lookup throws are collected and logged together, so one bad id does
                // not stop the scan.
                errLevels.Add(item.ToString());
            }
            
        }
        if (errLevels.Count > 0)
        {
            string errStringLevels = string.Join("; ", errLevels.ToArray()); 
            Debug.LogError("Ошибка синка  на уровнях = " + errStringLevels);
        }
        if (list.Count > 0)
        {
            // The sort is descending, so list[0] is the highest dot reached.
            list.Sort((int a, int b) => b - a);
            int result = list[0];
            LevelLibItem levelLibItem = LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_USUAL, list[0] + 1);
            if (levelLibItem != null)
            {
                result = levelLibItem.dotID;
            }
            // Nothing changes if currentLevel's dot is already at or past the target.
            if (LevelLibrary.instance.GetItem(currentLevel).dotID < result)
            {
                Debug.Log("chenge current level on CheckCurrentLevel");
                currentLevel = LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_USUAL, result).id;
                if (result == 1)
                {
                    lastPassedLevel = 0;
                }
                else
                {
                    lastPassedLevel = LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_USUAL, list[0]).id;
                }
            }
        }
    }
    /// <summary>
    /// Sets lastPassedLevel to the usual level with the highest dotID in dict, and currentLevel to
    /// the usual level one dot later. If there is no later dot, currentLevel falls back to the
    /// usual level at the same dot, then to lastPassedLevel itself. With no usual levels completed,
    /// currentLevel is 1.
    /// </summary>
    public void LoadLastPassedAndCurrentLevels()
    {
        lastPassedLevel = 0;
        foreach (int item in dict.Keys)
        {
            LevelLibItem levelItem = LevelLibrary.instance.GetItem(item);
            if (levelItem == null)
            {
                Debug.Log("Level is null. ID: " + item);
                continue;
            }
            if (!levelItem.isUsualType)
            {
                continue;
            }
            // A lastPassedLevel of 0 means none has been chosen yet, so the first usual level seen
            // is taken before any dots are compared.
            if (lastPassedLevel == 0 || levelItem.dotID > LevelLibrary.instance.GetItem(lastPassedLevel).dotID)
            {
                lastPassedLevel = item;
            }            
        }
        if (lastPassedLevel == 0)
        {
            currentLevel = 1;
        }
        else
        {
            LevelLibItem levelLibItem = LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_USUAL, LevelLibrary.instance.GetItem(lastPassedLevel).dotID + 1);
            currentLevel = ((levelLibItem != null) ? levelLibItem.id : 0);
            if (currentLevel == 0)
            {
                LevelLibItem sameDotLevel = LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_USUAL, LevelLibrary.instance.GetItem(lastPassedLevel).dotID);
                currentLevel = ((sameDotLevel != null) ? sameDotLevel.id : lastPassedLevel);
            }
        }
    }

    /// <summary>
    /// Walks the map's zones in order, sorting each zone's levels by dotID. If the first level is
    /// uncompleted, it is returned at once. Otherwise the search follows the furthest completed
    /// level and returns the uncompleted level exactly one dot after it. For example, with dots 1,
    /// 2 and 3 where 1 and 2 are completed, the level at dot 3 is returned. If no such level is
    /// found, the last completed level is returned. Completion is read through UserData.instance,
    /// not this object's dict.
    /// </summary>
    public LevelLibItem GetCurrentLevelForMap(int mapID)
    {
        MapLibItem item = MapLibrary.instance.GetItem(mapID);
        LevelLibItem result = null;
        foreach (int zone in item.zones)
        {
            ZoneLibItem zoneItem = ZoneLibrary.instance.GetItem(zone);
            List<int> list = new List<int>(zoneItem.levels);
            list.Sort((int a, int b) => LevelLibrary.instance.GetItem(a).dotID - LevelLibrary.instance.GetItem(b).dotID);
            foreach (int levelId in list)
            {
                LevelLibItem levelItem = LevelLibrary.instance.GetItem(levelId);
                if (result == null)
                {
                    if (UserData.instance.levelStatistics.GetStatistics(levelItem.id) == null)
                    {
                        return levelItem;
                    }
                    result = levelItem;
                }
                // Uncompleted levels more than one dot ahead are passed over, which leaves result
                // on the last completed level.
                if (levelItem.dotID >= result.dotID)
                {
                    if (UserData.instance.levelStatistics.GetStatistics(levelItem.id) != null)
                    {
                        result = levelItem;
                    }
                    else if (result.dotID + 1 == levelItem.dotID)
                    {
                        return levelItem;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Runs the same search as GetCurrentLevelForMap for a single zone, but takes the zone's levels
    /// in stored order without sorting them by dotID.
    /// </summary>
    public LevelLibItem GetCurrentLevelForZone(ZoneLibItem zone)
    {
        LevelLibItem result = null;
        foreach (int level in zone.levels)
        {
            LevelLibItem item = LevelLibrary.instance.GetItem(level);
            if (result == null)
            {
                if (UserData.instance.levelStatistics.GetStatistics(item.id) == null)
                {
                    return item;                    
                }
                result = item;                
            }
            if (item.dotID >= result.dotID)
            {
                if (UserData.instance.levelStatistics.GetStatistics(item.id) != null)
                {
                    result = item;
                }
                else if (result.dotID + 1 == item.dotID)
                {
                    return item;
                }
            }
        }
        return result;
    }

    public CompletedLevelStatisticsStruct GetStatistics(int level)
    {
        // Returns null for a level that has never been completed.
        return (!dict.ContainsKey(level)) ? null : dict[level];
    }

    /// <summary>
    /// Sums best stars over usual and bonus levels only. Entries for unknown levels or other level
    /// types add nothing.
    /// </summary>
    public int GetTotalStarCount()
    {
        int result = 0;
        foreach (int level in dict.Keys)
        {
            LevelLibItem item = LevelLibrary.instance.GetItem(level);
            if (item == null)
            {
                continue;
            }
            if (!item.isUsualType && !item.isBonusType)
            {
                continue;
            }
            CompletedLevelStatisticsStruct statistics = dict[item.id];
            result += statistics.bestStarCount;
        }
        return result;
    }

    /// <summary>
    /// Counts every level in the map's zones that has statistics, without the type filter that
    /// GetTotalStarCount applies.
    /// </summary>
    public int GetTotalStarCountForMap(int mapID)
    {
        int result = 0;
        MapLibItem item = MapLibrary.instance.GetItem(mapID);
        foreach (int zone in item.zones)
        {
            ZoneLibItem zoneItem = ZoneLibrary.instance.GetItem(zone);
            foreach (int level in zoneItem.levels)
            {
                if (dict.ContainsKey(level))
                {
                    CompletedLevelStatisticsStruct statistics = dict[level];
                    result += statistics.bestStarCount;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Creates or updates the record. Progress moves only when the completed level is currentLevel:
    /// that level becomes lastPassedLevel, and currentLevel moves to the usual level one dot later,
    /// or stays put if there is none. Replaying an older level updates its stats but leaves both
    /// progress fields unchanged.
    /// </summary>
    public void AddCompletionResult(LevelLibItem level, int score)
    {
        CompletedLevelStatisticsStruct statistics = GetStatistics(level.id);
        if (statistics != null)
        {
            statistics.AddCompletionResult(score);
        }
        else
        {
            statistics = CompletedLevelStatisticsStruct.CreateNew(level.id, score);
            dict.Add(level.id, statistics);
        }
        if (level.id == currentLevel)
        {
            lastPassedLevel = currentLevel;
            LevelLibItem levelLibItem = LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_USUAL, level.dotID + 1);
            currentLevel = ((levelLibItem != null) ? levelLibItem.id : currentLevel);
            Debug.LogWarning("ADD COMPLETE RESULT =" + currentLevel);
        }
        levelsForSynchronize.Add(statistics);
    }

    public JObject ToJson()
    {
        JObject json = new JObject();
        // A currentLevel of 0 is saved as 1.
        json.Add("currentLevel", currentLevel != 0 ? currentLevel : 1);
        json.Add("lastPassedLevel", lastPassedLevel != 0 ? lastPassedLevel : 0);
        JObject levelStatistics = new JObject();
        foreach (KeyValuePair<int, CompletedLevelStatisticsStruct> item in dict)
        {
            string key = item.Key.ToString();
            JObject value = item.Value.ToJson();
            levelStatistics.Add(key, value);
        }
        json.Add("lastData", levelStatistics);
        return json;
    }

    /// <summary>
    /// Builds the server-format array with the keys Load reads back (id, point, count, stamp) plus
    /// new_stars. Every space and newline is then removed to make the string compact, which is
    /// harmless here because all values are numbers.
    /// </summary>
    public string ToAuthorizeJson()
    {
        JArray json = new JArray();
        foreach (var item in dict)
        {
            JObject levelJson = new JObject()
            {
                { "id", item.Key },
                { "point", item.Value.bestScore },
                { "count", item.Value.count },
                { "new_stars", item.Value.bestStarCount },
                { "stamp", item.Value.lastTimestamp }
            };
            json.Add(levelJson);
        }
        string str = json.ToString();
        str = str.Replace(" ", string.Empty);
        str = str.Replace("\n", string.Empty);
        return str; 
    }
    public void ClearLevelsForSync()
    {
        levelsForSynchronize.Clear();
    }
}
