/*
 * One key and value pair, an entry of SerializeDictionary's serialized list.
 */
using System;
using UnityEngine;

[Serializable]
public class SerializeKeyAndValue<K, V>
{
    [SerializeField]
    public K key;

    [SerializeField]
    public V value;

    public SerializeKeyAndValue(K key, V value)
    {
        this.key = key;
        this.value = value;
    }
}
