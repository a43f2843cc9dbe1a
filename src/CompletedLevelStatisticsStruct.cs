/*
 * Holds one level's completion record: the best score, the stars earned for that score, how many
 * times the level was completed and when it was last completed. It is filled from a server-style
 * token through Load (keys id, point, count, stamp) or from a local save through LoadFromSave (the
 * keys ToJson writes), and updated by AddCompletionResult. The server form carries no stars, so
 * Load, CreateNew and AddCompletionResult recompute bestStarCount from bestScore through
 * LevelLibrary, which must already be loaded. LoadFromSave takes the saved star count as it is.
 */
using Newtonsoft.Json.Linq;
using PFExtensions;
using System;
using UnityEngine;

public class CompletedLevelStatisticsStruct
{
    public int bestScore;
    public int bestStarCount;
    public int count;
    public int lastTimestamp;
    public int level;

    public CompletedLevelStatisticsStruct() { }

    public static CompletedLevelStatisticsStruct CreateNew(int level, int score)
    {
        CompletedLevelStatisticsStruct item = new CompletedLevelStatisticsStruct()
        {
            level = level,
            bestScore = score,
            count = 1
        };
        item.UpdateBestStarCount();
        item.lastTimestamp = PFExtension.GetTimestamp();
        return item;
    }

    public void Load(JToken source)
    {
        // If the id fails to parse, level is left at 0. Load then skips the star recompute, and
        // LevelStatisticsData.Load drops the entry.
        if(!Int32.TryParse(source["id"].ToString(), out level))
        {
            Debug.LogError("Cant parse level = " + source["id"].ToString());
        }
        // A failed parse sets bestScore to 0 without logging, because TryParse writes 0 to its out
        // argument on failure.
        Int32.TryParse(source["point"].ToString(), out bestScore);
        if (!Int32.TryParse(source["count"].ToString(), out count))
        {
            Debug.Log(string.Format("Cant parse count = {0}; level id = {1}", source["count"].ToString(), source["id"].ToString()));
        }
        if (!Int32.TryParse(source["stamp"].ToString(), out lastTimestamp))
        {
            Debug.Log(string.Format("Cant parse stamp = {0}; level id = {1}", source["stamp"].ToString(), source["id"].ToString()));
        }
        if (level != 0)
        {
            UpdateBestStarCount();
        }
    }

    public void LoadFromSave(JToken source)
    {
        level = Convert.ToInt32(source["level"]);
        bestScore = Convert.ToInt32(source["bestScore"]);
        bestStarCount = Convert.ToInt32(source["bestStarCount"]);
        count = Convert.ToInt32(source["count"]);
        lastTimestamp = Convert.ToInt32(source["lastTimestamp"]);
    }

    /// <summary>
    /// Stars come from the library item for this level. When the level is unknown, the previous
    /// bestStarCount is kept.
    /// </summary>
    private void UpdateBestStarCount()
    {
        if (LevelLibrary.instance.GetItem(level) == null)
        {
            Debug.Log("Level is null. ID: " + level);
            return;
        }
        bestStarCount = LevelLibrary.instance.GetItem(level).GetCompleteStarsCount(bestScore);
    }

    public void AddCompletionResult(int score)
    {
        count++;
        // bestScore only ever grows. For example, with a best of 1200 a new score of 900 leaves
        // 1200 in place, but it still raises count and refreshes the timestamp.
        if (score > bestScore)
        {
            bestScore = score;
        }
        lastTimestamp = PFExtension.GetTimestamp();
        UpdateBestStarCount();
    }

    public JObject ToJson()
    {
        return new JObject()
        {
            { "level", level },
            { "bestScore", bestScore },
            { "bestStarCount", bestStarCount },
            { "count", count },
            { "lastTimestamp", lastTimestamp }
        };
    }

    public override string ToString()
    {
        return string.Format("level: {0}\nbestScore: {1}\nbestStarCount: {2}\ncount: {3}\nlastTimestamp: {4}", level, bestScore, bestStarCount, count, lastTimestamp);
    }

    public CompletedLevelStatisticsStruct Clone()
    {
        // All fields are ints, so this shallow copy is fully independent of the original.
        return (CompletedLevelStatisticsStruct) this.MemberwiseClone();
    }
}
