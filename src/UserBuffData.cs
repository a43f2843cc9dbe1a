/*
 * A timed buff stored as a start time and a duration, in the same units as
 * PFExtension.GetTimestamp. GetTimeLeft never returns less than 0; for example, start 1000,
 * duration 3600 and now 4000 give 600. LoadFromSave keeps the current values when source is null.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using PFExtensions;

public class UserBuffData
{
    public UserBuffData()
    {
        BuffStartTime = 0;
        BuffDuration = 0;
    }

    public UserBuffData(int buffStartTime, int buffDuration)
    {
        BuffStartTime = buffStartTime;
        BuffDuration = buffDuration;
    }

    public int BuffStartTime { get; set; }
    public int BuffDuration  { get; set; }

    public JObject ToJson()
    {
        JObject json = new JObject()
        {
            { "buffStartTime", BuffStartTime },
            { "buffDuration", BuffDuration}
        };
        return json;
    }

    public void LoadFromSave(JToken source)
    {
        if (source != null)
        {
            BuffStartTime = Convert.ToInt32(source["buffStartTime"]);
            BuffDuration = Convert.ToInt32(source["buffDuration"]);
        }
    }

    public int GetTimeLeft()
    {
        return Mathf.Max(0, BuffStartTime + BuffDuration - PFExtension.GetTimestamp());
    }
}
