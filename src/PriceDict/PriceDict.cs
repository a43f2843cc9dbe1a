/*
 * Concrete string-to-int versions of the generic serializable dictionary types, used for Price
 * counts. Set wraps the key and value in a pair before storing it.
 */
using System;

namespace PriceDict
{
    [Serializable]
    public class StringIntDict : SerializeDictionary<string, int, StringIntPair>
    {
        public StringIntDict() { }

        public void Set(string key, int value)
        {
            Set(new StringIntPair(key, value));
        }
    }

    [Serializable]
    public class StringIntPair : SerializeKeyAndValue<string, int>
    {
        public StringIntPair(string key, int value) : base(key, value) { }
    }
}
