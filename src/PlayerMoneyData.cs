/*
 * Stores the player's balance for each currency name, starting with currency2 at 0. Load reads
 * only the names listed in CurrencyLibrary.CURRENCY, while LoadFromSave takes every key in the
 * saved object and can therefore add currencies. AddCount fires onMoneyChange; SetCount and the
 * loaders do not.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class PlayerMoneyData
{
    public MoneyChangeDelegate onMoneyChange;
    private Dictionary<string, int> counts = new Dictionary<string, int>();

    public PlayerMoneyData()
	{
		counts.Add("currency2", 0);
	}

    public void Load(JToken source)
    {
        foreach (string currency in CurrencyLibrary.CURRENCY)
        {
            if (source[currency] == null)
            {
                continue;
            }
            counts[currency] = (int)source[currency];
        }
    }

    public void LoadFromSave(JToken source)
    {
        JObject jsonData = JObject.Parse(source.ToString());
        foreach (KeyValuePair<string, JToken> obj in jsonData)
        {
            int value = Convert.ToInt32(obj.Value);
            counts[obj.Key] = value;
        }
    }

    public int GetCount(CurrencyLibItem currency)
	{
        if (counts.ContainsKey(currency.name))
        {
            return counts[currency.name];
        }
        return 0;
	}

    public int GetCount(string currencyName)
    {
        if (counts.ContainsKey(currencyName))
        {
            return counts[currencyName];
        }
        return 0;
    }
    public void SetCount(string currencyName, int val)
    {
        // Currencies not already present are ignored.
        if (counts.ContainsKey(currencyName))
        {
            counts[currencyName] = val;
        }
        
    }


    public void AddCount(string currency, int delta)
	{
		// The += on the dictionary indexer throws KeyNotFoundException for a currency not yet in
		// counts.
		counts[currency] += delta;
		if (onMoneyChange != null)
		{
			onMoneyChange();
		}
	}

	public bool TestCovers(Price price)
	{
		foreach (string currency in price.counts.Keys)
		{
			// A price currency missing from counts throws here rather than returning false.
			if (counts[currency] < price.GetCount(currency))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// This method does not check the balance; TestCovers is the check for that.
	/// </summary>
	public void SubtractMoney(Price price)
	{
		foreach (string currency in price.counts.Keys)
		{
			AddCount(currency, -price.GetCount(currency));
		}
	}

	public JObject ToJson()
	{
        JObject json = new JObject();
        foreach (KeyValuePair<string, int> obj in counts)
        {
            string key = obj.Key;
            // Values are written as strings, and LoadFromSave turns them back into ints with
            // Convert.ToInt32.
            string value = obj.Value.ToString();
            json.Add(key, value);
        }
        return json; 
	}

	public delegate void MoneyChangeDelegate();
}
