using System;
using UnityEngine;

[Serializable]
public class CurrencyLibItem : BaseLibItem
{
    [SerializeField]
    public string name;
}
