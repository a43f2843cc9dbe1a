using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dictionary Unity can serialize: the entries are kept as a list of key and value pairs.
/// GetValue throws for a key that is not there, as a dictionary's indexer does.
/// </summary>
[Serializable]
public class SerializeDictionary<K, V, Pair> where Pair : SerializeKeyAndValue<K, V>
{
    [SerializeField]
    public List<Pair> pairs = new List<Pair>();

    /// <summary>
    /// Replaces the value of a key already there.
    /// </summary>
    public void Set(Pair pair)
    {
        int index = pairs.FindIndex(p => EqualityComparer<K>.Default.Equals(p.key, pair.key));
        if (index >= 0)
        {
            pairs[index] = pair;
        }
        else
        {
            pairs.Add(pair);
        }
    }

    public V GetValue(K key)
    {
        foreach (Pair pair in pairs)
        {
            if (EqualityComparer<K>.Default.Equals(pair.key, key))
            {
                return pair.value;
            }
        }
        throw new KeyNotFoundException("No key " + key);
    }

    public List<K> Keys
    {
        get { return pairs.ConvertAll(p => p.key); }
    }
}
