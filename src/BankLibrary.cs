using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store's products: bow packs, infinite lives and ad removal, each by its store identifier.
/// </summary>
[Serializable]
public class BankLibrary : BaseLibrary
{
    private const string INFINITE_IDENTIFIER_PREFIX = "infinite_";

    [SerializeField]
    public List<BankLibItem> items = new List<BankLibItem>();

    public static BankLibrary instance { get; private set; }

    public override void Init()
    {
        Init<BankLibItem>(items);
        instance = this;
    }

    public BankLibItem GetItem(int id)
    {
        return (BankLibItem)GetBaseItem(id);
    }

    public List<string> identifiers
    {
        get { return items.ConvertAll(item => item.identifier); }
    }

    /// <summary>
    /// Null for an identifier the library does not hold.
    /// </summary>
    public BankLibItem GetByIdentifier(string identifier)
    {
        return items.Find(item => item.identifier == identifier);
    }

    /// <summary>
    /// The identifier of the infinite-lives product.
    /// </summary>
    public string GetInfiniteIdentifier()
    {
        BankLibItem item = items.Find(i => i.identifier.StartsWith(INFINITE_IDENTIFIER_PREFIX));
        return item != null ? item.identifier : null;
    }
}

/// <summary>
/// A store product. amount is the bows it gives, fakeAmount and fakePrice the crossed-out values
/// shown beside them; a special offer has the id of its targeting in targetId.
/// </summary>
[Serializable]
public class BankLibItem : BaseLibItem
{
    [SerializeField]
    public string identifier;

    [SerializeField]
    public int amount;

    [SerializeField]
    public int fakeAmount;

    [SerializeField]
    public int price;

    [SerializeField]
    public int fakePrice;

    [SerializeField]
    public bool bestOffer;

    [SerializeField]
    public bool bestSale;

    [SerializeField]
    public int targetId;

    [SerializeField]
    public Drops drops;
}
