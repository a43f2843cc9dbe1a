/*
 * Stores localization text in a ScriptableObject as a serializable string-to-string dictionary,
 * along with a version number. Init publishes the asset as the static instance and Clear resets it
 * to null, so instance is null before Init and after Clear. StringStringDict.Set wraps a key and
 * value in a StringStringPair and passes it to the base Set.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using LocalizationDict;

[System.Serializable]
public class LocalizationLibrary : ScriptableObject 
{
    private static LocalizationLibrary _instance;

    #region Serializable fields

    [SerializeField]
    public int version;

    [SerializeField]
    public StringStringDict dict = new StringStringDict();

    #endregion

    public static LocalizationLibrary instance 
    { 
        get { return _instance; } 
    }

    public void Init()
    {
        _instance = this;
    }

    public void Clear()
    {
        _instance = null;
    }


}

namespace LocalizationDict
{
    [System.Serializable]
    public class StringStringDict : SerializeDictionary<string, string, StringStringPair>
    {
        public void Set(string key, string value) 
        {
            this.Set(new StringStringPair(key, value));
        }
    }

    [System.Serializable]
    public class StringStringPair : SerializeKeyAndValue<string, string>
    {
        public StringStringPair(string key, string value) : base(key, value) {}
    }
}
