using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using LocalizationDict;
using UnityEngine;

/// <summary>
/// Builds every content library, Controls and the strings from the library file: the one shipped
/// in Resources ("library") or a newer one downloaded from the address the server gives. The file
/// is one JSON object with a list of items for each library, "controls", and "localization" with
/// the strings of each language.
/// </summary>
public class LibraryManager
{
    private const string LIBRARY_RESOURCE = "library";

    private static LibraryManager _instance;

    public static LibraryManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LibraryManager();
            }
            return _instance;
        }
    }

    public void CreateLibrary(Action callback)
    {
        Build(Resources.Load<TextAsset>(LIBRARY_RESOURCE).text);
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Downloads the library and rebuilds from it; when the download or the file fails, the
    /// libraries already built stay. The callback runs either way.
    /// </summary>
    public void UpdateLibrary(string url, Action callback)
    {
        LibraryLoader.Instance.StartCoroutine(Download(url, callback));
    }

    private IEnumerator Download(string url, Action callback)
    {
        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            try
            {
                Build(www.text);
            }
            catch (Exception ex)
            {
                Debug.LogError("Library from " + url + " not loaded: " + ex);
            }
        }
        else
        {
            Debug.LogError("Library download failed: " + www.error);
        }
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Everything is read before anything is set, so a broken file changes nothing.
    /// </summary>
    private void Build(string text)
    {
        JObject source = JObject.Parse(text);
        JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            Converters = { new JTokenConstructorConverter() },
            ContractResolver = new DefaultContractResolver(),
        });

        Controls controls = source["controls"].ToObject<Controls>(serializer);
        LocalizationLibrary localization = ReadLocalization(source["localization"]);
        FieldsLibrary fields = Read<FieldsLibrary>(source, "fields", serializer);
        LevelLibrary levels = Read<LevelLibrary>(source, "levels", serializer);
        List<BaseLibrary> libraries = new List<BaseLibrary>
        {
            Read<GemLibrary>(source, "gems", serializer),
            Read<ColorLibrary>(source, "colors", serializer),
            Read<CurrencyLibrary>(source, "currencies", serializer),
            Read<CellElementLibrary>(source, "cell_elements", serializer),
            fields,
            Read<ZoneLibrary>(source, "zones", serializer),
            Read<MapLibrary>(source, "maps", serializer),
            Read<BoostLibrary>(source, "boosts", serializer),
            Read<BuffLibrary>(source, "buffs", serializer),
            Read<MarketLibrary>(source, "market", serializer),
            Read<BankLibrary>(source, "bank", serializer),
            Read<TargetLibrary>(source, "targets", serializer),
            Read<DailyBonusLibrary>(source, "daily_bonus", serializer),
            Read<GoalLibrary>(source, "goals", serializer),
            Read<ViralityLibrary>(source, "viralities", serializer),
            Read<BundleLibrary>(source, "bundles", serializer),
            Read<IntegrationLibrary>(source, "integrations", serializer),
            Read<LevelQuestLibrary>(source, "level_quests", serializer),
            levels,
        };

        controls.Init();
        localization.Init();
        foreach (BaseLibrary library in libraries)
        {
            library.Init();
        }
        foreach (LevelLibItem level in levels.items)
        {
            PlaceCells(level, (FieldsLibItem)fields.GetBaseItem(level.id));
        }
        levels.PostLoad();
        LibraryLoader.Instance.LibrariesCount = libraries.Count;
    }

    /// <summary>
    /// A library's items are the list under its key; an item field built from a JToken that the
    /// file leaves out is built from an empty object, so it is never null.
    /// </summary>
    private static T Read<T>(JObject source, string key, JsonSerializer serializer) where T : BaseLibrary
    {
        T library = new JObject { { "items", source[key] ?? new JArray() } }.ToObject<T>(serializer);
        FieldInfo itemsField = typeof(T).GetField("items");
        foreach (object item in (IList)itemsField.GetValue(library))
        {
            foreach (FieldInfo field in item.GetType().GetFields())
            {
                if (field.GetValue(item) == null && JTokenConstructorConverter.Builds(field.FieldType))
                {
                    field.SetValue(item, Activator.CreateInstance(field.FieldType, new JObject()));
                }
            }
        }
        return library;
    }

    /// <summary>
    /// The strings of the player's language, or of the default language when the file has none.
    /// </summary>
    private static LocalizationLibrary ReadLocalization(JToken source)
    {
        LocalizationLibrary library = ScriptableObject.CreateInstance<LocalizationLibrary>();
        JToken strings = source[Main.GetApplicationSystemLanguage()] ?? source[Main.DEFAULT_LANGUAGE];
        foreach (JProperty item in strings)
        {
            library.dict.Set(item.Name, (string)item.Value);
        }
        return library;
    }

    /// <summary>
    /// The level's board is its field (the fields item with the level's id), moved so that its top
    /// left cell is at row 0, column 0; the offsets and the board's size are kept on the level.
    /// </summary>
    private static void PlaceCells(LevelLibItem level, FieldsLibItem field)
    {
        if (field == null)
        {
            return;
        }
        level.cells = field.map.ConvertAll(map => new FieldCellStruct(map));
        if (level.cells.Count == 0)
        {
            return;
        }
        int minRow = int.MaxValue, minCol = int.MaxValue, maxRow = int.MinValue, maxCol = int.MinValue;
        foreach (FieldCellStruct cell in level.cells)
        {
            minRow = Mathf.Min(minRow, cell.row);
            minCol = Mathf.Min(minCol, cell.col);
            maxRow = Mathf.Max(maxRow, cell.row);
            maxCol = Mathf.Max(maxCol, cell.col);
        }
        level.rowOffset = minRow;
        level.colOffset = minCol;
        level.rowCount = maxRow - minRow + 1;
        level.colCount = maxCol - minCol + 1;
        level.cells.ForEach(cell => cell.TranslatePos(minRow, minCol));
        if (level.customFillColors != null)
        {
            level.customFillColors.ForEach(fill => fill.TranslatePos(minRow, minCol));
        }
    }

    /// <summary>
    /// Builds the game's types that take their JToken (Needs, Price, Drops, LevelConditions,
    /// LevelRestriction, FieldMap, ...) by calling that constructor.
    /// </summary>
    private class JTokenConstructorConverter : JsonConverter
    {
        public static bool Builds(Type type)
        {
            return !typeof(JToken).IsAssignableFrom(type) && type.GetConstructor(new[] { typeof(JToken) }) != null;
        }

        public override bool CanConvert(Type objectType)
        {
            return Builds(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return Activator.CreateInstance(objectType, JToken.Load(reader));
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
