using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

[Serializable]
public class ColorComboLevelCondition : BaseLevelCondition
{
    [SerializeField]
    public LocalizationDict.StringStringDict dict = new LocalizationDict.StringStringDict();
    bool loaded = false;

    Dictionary<ColorComboStruct, int> _comboCount = new Dictionary<ColorComboStruct, int>();

    public ColorComboLevelCondition(JToken source) : base(source) { }

    public override void Load(JToken source)
    {
        base.Load(source);
        foreach (JToken item in source["comboColor"])
        {
            dict.Set((string)item["type"] + "#" + (string)item["id"], (string)item["count"]);
        }
    }

    public override string localeName
    {
        get
        {
            return "colorCombo";
        }
    }

    public Dictionary<ColorComboStruct, int> comboCount
    {
        get
        {
            if (!this.loaded)
            {
                trySetCurrentDictionary();
            }
            return this._comboCount;
        }
    }

    void trySetCurrentDictionary()
    {
        _comboCount = new Dictionary<ColorComboStruct, int>();
        loaded = true;

        foreach (string item in dict.Keys)
        {
            var count = Convert.ToInt32(dict.GetValue(item));
            var arr = item.Split('#');
            _comboCount.Add(new ColorComboStruct(Convert.ToInt32(arr[0]), Convert.ToInt32(arr[1])), count);
        }
    }

    public int getCount(int comboType, int color)
    {
        int res = -1;
        foreach (var key in comboCount.Keys)
        {
            if (key.Color == color && key.ComboType == comboType)
            {
                res = comboCount[key];
                break;
            }
        }
        return res;
    }

    public override int GetTotalCount()
    {
        int res = 0;
        if (value > 0)
        {
            res += value;
        }
        foreach (var key in comboCount.Keys)
        {
            res += comboCount[key];
        }
        return res;
    }
}

public class ColorComboStruct
{
    public int _color;
    public int _comboType;
    public ColorComboStruct(int comboType, int color)
    {
        this._color = color;
        this._comboType = comboType;
    }
    public int Color { get { return _color; } }
    public int ComboType { get { return _comboType; } }
}
