using System;
using UnityEngine;

/// <summary>
/// One entry of a content library, found by its id.
/// </summary>
[Serializable]
public class BaseLibItem
{
    [SerializeField]
    public int id;

    [SerializeField]
    public string title;
}
