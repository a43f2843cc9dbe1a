using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BoostLibrary : BaseLibrary
{
    [SerializeField]
    public List<BoostLibItem> items = new List<BoostLibItem>();

    public static BoostLibrary instance { get; private set; }

    public override void Init()
    {
        Init<BoostLibItem>(items);
        instance = this;
    }

    public BoostLibItem GetItem(int id)
    {
        return (BoostLibItem)GetBaseItem(id);
    }
}

/// <summary>
/// A boost: title and description are locale keys, needs open it to the player.
/// </summary>
[Serializable]
public class BoostLibItem : BaseLibItem
{
    [SerializeField]
    public string description;

    [SerializeField]
    public string sprite;

    [SerializeField]
    public Needs needs;

    public string GetSpriteName()
    {
        return sprite;
    }
}
