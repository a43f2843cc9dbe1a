/*
 * Counts how many times each integration popup, keyed by popup id, was shown and clicked, plus one
 * total of integration button shows. ToJson writes each dictionary as an object keyed by the id's
 * decimal string, and LoadFromSave parses those keys back into ints.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// How often each integration popup was shown and had its buttons clicked, and how many
/// integration buttons were shown, kept with the player's save.
/// </summary>
public class IntegrationStatisticsData
{
    public int integrationButtonShowCount;

    private readonly Dictionary<int, int> popupShowCounts = new Dictionary<int, int>();
    private readonly Dictionary<int, int> popupClickCounts = new Dictionary<int, int>();

    /// <summary>
    /// One call can count a show, a click, both or neither.
    /// </summary>
    public void AddPopupStatistic(int popupId, bool shown, bool clicked)
    {
        if (shown)
        {
            Increment(popupShowCounts, popupId);
        }
        if (clicked)
        {
            Increment(popupClickCounts, popupId);
        }
    }

    private static void Increment(Dictionary<int, int> counts, int popupId)
    {
        int count;
        // TryGetValue leaves count at 0 for an id not seen yet, so the first increment stores 1;
        // for example, two shows of popup 5 give {5: 2}.
        counts.TryGetValue(popupId, out count);
        counts[popupId] = count + 1;
    }

    public JObject ToJson()
    {
        JObject json = new JObject()
        {
            { "integrationButtonShowCount", integrationButtonShowCount },
            { "popupShowCounts", CountsToJson(popupShowCounts) },
            { "popupClickCounts", CountsToJson(popupClickCounts) },
        };
        return json;
    }

    public void LoadFromSave(JToken source)
    {
        if (source == null)
        {
            return;
        }
        integrationButtonShowCount = Convert.ToInt32(source["integrationButtonShowCount"]);
        CountsFromJson(source["popupShowCounts"], popupShowCounts);
        CountsFromJson(source["popupClickCounts"], popupClickCounts);
    }

    private static JObject CountsToJson(Dictionary<int, int> counts)
    {
        JObject json = new JObject();
        foreach (KeyValuePair<int, int> item in counts)
        {
            json.Add(item.Key.ToString(), item.Value);
        }
        return json;
    }

    private static void CountsFromJson(JToken source, Dictionary<int, int> counts)
    {
        // Cleared first so a load replaces the held counts rather than adding to them; a missing
        // section leaves them empty.
        counts.Clear();
        if (source == null)
        {
            return;
        }
        foreach (KeyValuePair<string, JToken> item in (JObject)source)
        {
            counts[Convert.ToInt32(item.Key)] = Convert.ToInt32(item.Value);
        }
    }
}
