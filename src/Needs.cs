/*
 * Bundles the unlock requirements read from one token: a list of levels to complete and a total
 * star count, both built from the same source. items returns a new two-element list on every read.
 * The test methods check each requirement against the player's data, and
 * TestIsPlayerMeetsExceptStars skips the star requirement.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Needs
{
    [SerializeField]
    private LevelCompleteListNeedItem _levels;
    [SerializeField]
    private StarTotalCountNeedItem _stars;    

    public Needs(JToken source)
    {
        _levels = new LevelCompleteListNeedItem(source);
        _stars = new StarTotalCountNeedItem(source);
    }

    public List<BaseNeedItem> items
    {
        get
        {
            return new List<BaseNeedItem>(new BaseNeedItem[]
            {
                _levels,
                _stars,
            });
        }
    }    

    /// <summary>
    /// Returns the requirements the player fails, levels first and then stars. An empty list means
    /// every requirement is met.
    /// </summary>
    public List<BaseNeedItem> GetNotMetByPlayerItems(UserData userData)
    {
        List<BaseNeedItem> notMetByPlayerItems = new List<BaseNeedItem>();

        foreach (BaseNeedItem item in items)
        {
            if (!item.TestPlayerMeets(userData))
            {
                notMetByPlayerItems.Add(item);
            }
        }
        return notMetByPlayerItems;
    }

    public bool TestIsPlayerMeets(UserData userData)
    {
        foreach (BaseNeedItem item in items)
        {
            if (!item.TestPlayerMeets(userData))
            {
                return false;
            }
        }
        return true;
    }

    public bool TestIsPlayerMeetsExceptStars(UserData userData)
    {
        foreach (BaseNeedItem item in items)
        {
            if (item is StarTotalCountNeedItem)
            {
                continue;
            }
            if (!item.TestPlayerMeets(userData))
            {
                return false;
            }
        }
        return true;
    }

    public LevelCompleteListNeedItem GetLevelCompleteNeedItem()
    {
        return _levels;
    }

    public StarTotalCountNeedItem GetStarTotalCountNeedItem()
    {
        return _stars;
    }
}
/// <summary>
/// Base class for a single requirement. Its constructor ignores source, so each subclass reads its
/// own keys. Each subclass also defines isEmpty; for stars it means a count of zero.
/// </summary>
public abstract class BaseNeedItem
{
    public BaseNeedItem(JToken source) { }

    public abstract bool TestPlayerMeets(UserData userData);

    public abstract bool isEmpty { get; }
}
