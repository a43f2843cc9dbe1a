using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CurrencyLibrary : BaseLibrary
{
    [SerializeField]
    public List<CurrencyLibItem> items = new List<CurrencyLibItem>();

    public static string[] CURRENCY = { "currency2" };

    public static CurrencyLibrary instance { get; private set; }

    public override void Init()
    {
        Init<CurrencyLibItem>(items);
        instance = this;
    }

    public CurrencyLibItem GetItem(int id)
    {
        return (CurrencyLibItem)GetBaseItem(id);
    }
}
