using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using PFExtensions;
using UnityEngine;

/// <summary>
/// The player's catch-me chase, kept with the save: the kitten's path on the map (world positions
/// by level dot id), the target level where the kitten waits, and the chase and cooldown times
/// (Unix seconds). The chase lasts CatchMeSettings.chase_time from its start; the cooldown lasts
/// CatchMeSettings.cooldown_time from its end.
/// </summary>
public class CatchMeData
{
    public int TargetLevel;
    public Dictionary<int, Vector3> KittenPath = new Dictionary<int, Vector3>();
    public bool IsStarted;
    public bool IsCooldown;
    public int ChaseStartTime;
    public int ChaseEndTime;
    /// <summary>
    /// Levels still to win before the target; MapScene sets it to level_count when it is 0.
    /// </summary>
    public int LevelsLeft;
    /// <summary>
    /// Whether the path goes on past the last pillow of this map into the next zone.
    /// </summary>
    public bool nextZoneContinue;

    /// <summary>
    /// Seconds left of the running chase; 0 when it is over.
    /// </summary>
    public int GetTimeLeft()
    {
        return Math.Max(0, ChaseStartTime + CatchMeManager.Instance.GetSettings().chase_time - PFExtension.GetTimestamp());
    }

    public bool IsTimeLeft()
    {
        return GetTimeLeft() > 0;
    }

    /// <summary>
    /// Once the cooldown is over a new chase can start: the state goes back to that of a new
    /// player.
    /// </summary>
    public void CheckIfCooldownFinished()
    {
        if (IsCooldown && PFExtension.GetTimestamp() - ChaseEndTime >= CatchMeManager.Instance.GetSettings().cooldown_time)
        {
            TargetLevel = 0;
            KittenPath.Clear();
            IsStarted = false;
            IsCooldown = false;
            ChaseStartTime = 0;
            ChaseEndTime = 0;
            LevelsLeft = 0;
            nextZoneContinue = false;
        }
    }

    public JObject ToJson()
    {
        JObject path = new JObject();
        foreach (KeyValuePair<int, Vector3> item in KittenPath)
        {
            path.Add(item.Key.ToString(), new JArray(item.Value.x, item.Value.y, item.Value.z));
        }

        JObject json = new JObject()
        {
            { "TargetLevel", TargetLevel },
            { "KittenPath", path },
            { "IsStarted", IsStarted },
            { "IsCooldown", IsCooldown },
            { "ChaseStartTime", ChaseStartTime },
            { "ChaseEndTime", ChaseEndTime },
            { "LevelsLeft", LevelsLeft },
            { "nextZoneContinue", nextZoneContinue },
        };
        return json;
    }

    public void LoadFromSave(JToken source)
    {
        if (source == null)
        {
            return;
        }
        TargetLevel = Convert.ToInt32(source["TargetLevel"]);
        KittenPath.Clear();
        if (source["KittenPath"] != null)
        {
            foreach (KeyValuePair<string, JToken> item in (JObject)source["KittenPath"])
            {
                KittenPath[Convert.ToInt32(item.Key)] = new Vector3((float)item.Value[0], (float)item.Value[1], (float)item.Value[2]);
            }
        }
        IsStarted = Convert.ToBoolean(source["IsStarted"]);
        IsCooldown = Convert.ToBoolean(source["IsCooldown"]);
        ChaseStartTime = Convert.ToInt32(source["ChaseStartTime"]);
        ChaseEndTime = Convert.ToInt32(source["ChaseEndTime"]);
        LevelsLeft = Convert.ToInt32(source["LevelsLeft"]);
        nextZoneContinue = Convert.ToBoolean(source["nextZoneContinue"]);
    }
}
