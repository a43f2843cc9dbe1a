using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ColorLibrary : BaseLibrary
{
    [SerializeField]
    public List<ColorLibItem> items = new List<ColorLibItem>();

    public static ColorLibrary instance { get; private set; }

    public override void Init()
    {
        Init<ColorLibItem>(items);
        instance = this;
    }

    public ColorLibItem GetItem(int id)
    {
        return (ColorLibItem)GetBaseItem(id);
    }
}
