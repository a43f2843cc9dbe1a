using System;
using UnityEngine;

[Serializable]
public class ColorLibItem : BaseLibItem
{    
    public ColorLibItem()
    {
    }
}
