using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Social messages (requests, wall posts, gifts) by id and by type. Texts are locale keys, except
/// wallMessage, which is the message with its macros.
/// </summary>
[Serializable]
public class ViralityLibrary : BaseLibrary
{
    [SerializeField]
    public List<ViralityLibItem> items = new List<ViralityLibItem>();

    public static ViralityLibrary instance { get; private set; }

    public override void Init()
    {
        Init<ViralityLibItem>(items);
        instance = this;
    }

    public ViralityLibItem GetItem(int id)
    {
        return (ViralityLibItem)GetBaseItem(id);
    }

    /// <summary>
    /// The first virality of that type, or null.
    /// </summary>
    public ViralityLibItem GetByType(int type)
    {
        return items.Find(item => item.type == type);
    }

    public ViralityLibItem GetByType(uint type)
    {
        return GetByType((int)type);
    }
}

[Serializable]
public class ViralityLibItem : BaseLibItem
{
    [SerializeField]
    public int type;

    [SerializeField]
    public string ViralityTextId;

    [SerializeField]
    public string wallMessage;

    [SerializeField]
    public string WallTitleId;

    [SerializeField]
    public string wall_picture;

    [SerializeField]
    public List<string> wall_text_array = new List<string>();

    [SerializeField]
    public Drops drops;
}

/// <summary>
/// Virality types the code asks for by name.
/// </summary>
public static class ViralityType
{
    public const int RequestLife = 1;
    public const int APP_REQUEST_MAIN = 4;
    public const int WALL_POST = 6;
}

public enum EViralities : uint
{
    RequestGiveLife = 20
}

public static class constKeys
{
    public const int SHARE_CHAMPIONS_LIFE = 20;
}
