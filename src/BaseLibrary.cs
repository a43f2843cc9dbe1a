using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A content library: LibraryManager fills its items, then Init indexes them by id and sets the
/// library's static instance.
/// </summary>
[Serializable]
public class BaseLibrary
{
    private Dictionary<int, BaseLibItem> itemsById = new Dictionary<int, BaseLibItem>();

    public virtual void Init()
    {
    }

    /// <summary>
    /// For a duplicate id the later item wins.
    /// </summary>
    protected void Init<T>(List<T> items) where T : BaseLibItem
    {
        itemsById = new Dictionary<int, BaseLibItem>();
        foreach (T item in items)
        {
            itemsById[item.id] = item;
        }
    }

    /// <summary>
    /// Null for an unknown id.
    /// </summary>
    public BaseLibItem GetBaseItem(int id)
    {
        BaseLibItem item;
        itemsById.TryGetValue(id, out item);
        return item;
    }
}
