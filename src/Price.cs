/*
 * A price in one or more currencies, read from a token for each name in CurrencyLibrary.CURRENCY.
 * Only positive amounts are stored; zero and negative amounts are dropped. count returns the
 * amount in defaultCurrency.
 */
using System;
using UnityEngine;
using PriceDict;
using Newtonsoft.Json.Linq;

[Serializable]
public class Price
{
    [SerializeField]
     string defaultCurrency;
    [SerializeField]
    public StringIntDict counts;

    public Price(JToken source = null)
    {
        counts = new StringIntDict();
        if (source == null)
        {
            return;
        }
        
        foreach (string currency in CurrencyLibrary.CURRENCY)
        {
            if (source[currency] == null)
            {
                continue;
            }
            SetManual(currency, (int)source[currency]);
        }
    }

    public void SetManual(string currency, int count)
	{
		if (count > 0)
		{
			counts.Set(currency, count);
			// defaultCurrency follows the latest positive amount set, so with several currencies
			// count reports the last one read.
			defaultCurrency = currency;
		}
	}

	public int count
	{
		get { return counts.GetValue(defaultCurrency) != 0 ? counts.GetValue(defaultCurrency) : 0; }
	}

	public int GetCount(string currency)
	{
        return counts.GetValue(currency) != 0 ? counts.GetValue(currency) : 0;
	}
}
