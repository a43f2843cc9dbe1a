using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// One goal of a level, from an entry of the level's "condition_list": its type, the count to
/// reach ("value") and, for goals on a colour or a gem, the id of that item ("id").
/// </summary>
[Serializable]
public abstract class BaseLevelCondition
{
    [SerializeField]
    public int type;

    [SerializeField]
    public int value;

    [SerializeField]
    public int id;

    /// <summary>
    /// The library the id points into ("color" or "gem"); null when the goal has no item.
    /// </summary>
    protected string collectionLibraryName;

    public BaseLevelCondition(JToken source)
    {
        type = (int)source["type"];
        Load(source);
    }

    public virtual void Load(JToken source)
    {
        if (source["value"] != null)
        {
            value = (int)source["value"];
        }
        if (collectionLibraryName != null && source["id"] != null)
        {
            id = (int)source["id"];
        }
    }

    /// <summary>
    /// For goals whose count depends on the level's board; called once the level is known.
    /// </summary>
    public virtual void loadLibDependentParams(LevelLibItem libItem)
    {
    }

    public virtual int GetTotalCount()
    {
        return value;
    }

    public abstract string localeName { get; }

    public virtual string hintName
    {
        get { return localeName; }
    }

    public virtual string levelTitlePillowName
    {
        get { return localeName; }
    }

    public virtual string pillowName
    {
        get { return localeName; }
    }

    /// <summary>
    /// The goal's icon: "goal_" and its locale name, with the item's id for a colour or gem goal.
    /// </summary>
    public string SpriteName
    {
        get { return "goal_" + localeName + (collectionLibraryName != null ? "_" + id : string.Empty); }
    }
}
