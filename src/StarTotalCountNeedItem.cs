/*
 * A requirement for a total star count, read from total_stars with 0 when the key is absent. It is
 * met once the player's stars over usual and bonus levels reach the count, so a zero count is
 * always met and marks the requirement empty.
 */
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;

[Serializable]
public class StarTotalCountNeedItem : BaseNeedItem
{
    [SerializeField]
    public int starCount;    

    public StarTotalCountNeedItem(JToken source) : base(source)
    {
        starCount = source["total_stars"] != null ? (int)source["total_stars"] : 0;
    }

    public override bool TestPlayerMeets(UserData userData)
    {
        if (userData.levelStatistics.GetTotalStarCount() >= starCount)
        {
            return true;
        }
        return false;
    }

    public override bool isEmpty
    {
        get
        {
            return starCount == 0;
        }
    }
}
