/*
 * A singleton that persists across scenes and owns pooled visual content. Init builds a
 * ColorContent for each library color and a RuneContent for each guidable gem id, plus shared
 * effect, cell and garbage content; InitHungryCat builds the hungry-cat content separately.
 * Callers look content up by color or gem id, and Clear empties every pool it holds.
 */
using System.Collections.Generic;
using PFExtensions;
using UnityEngine;

public class ContentHelper : MonoBehaviour {
    public static ContentHelper instance { get; private set; }

    public SpecialEffectsContent specialEffect { get; private set; }
    public CellContent cellContent { get; private set; }
    public MovableGarbageContent movableGarbageContent { get; private set; }
    public AntilineGarbageContent antilineGarbageContent { get; private set; }
    public HungryCatContent HungryCatContent { get; private set; }

    private Dictionary<int, ColorContent> colorDict = new Dictionary<int, ColorContent>();
    private Dictionary<int, RuneContent> runeDict = new Dictionary<int, RuneContent>();

    /// <summary>
    /// instance is set in Awake, so Init and all lookups need Awake to have run; DontDestroyOnLoad
    /// keeps the object across scene loads.
    /// </summary>
    private void Awake() {
        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    public void Init() {
        // Clearing first empties the old pools before the entries with the same ids are replaced
        // below.
        Clear();
        ColorContent content = null;
        foreach (ColorLibItem color in ColorLibrary.instance.items) {
            content = new ColorContent(color);
            this.colorDict[color.id] = content;
        }

        var prefab = Resources.Load<GameObject>("Gems/gems");
        RuneContent runeContent = null;
        foreach (int id in GemLibrary.instance.guidableGemList) {
            runeContent = new RuneContent(prefab, GetRuneID(id));
            this.runeDict[id] = runeContent;
        }

        specialEffect = new SpecialEffectsContent();
        cellContent = new CellContent();
        movableGarbageContent = new MovableGarbageContent();
        antilineGarbageContent = new AntilineGarbageContent();
    }

    public void PreloadGems(int count) {
    }

    /// <summary>
    /// Maps a guidable gem id to the id string passed to RuneContent; ids outside the switch get
    /// string.Empty.
    /// </summary>
    private string GetRuneID(int id) {
        switch (id) {
			case 6: return "1";
			case 10: return "2";
			case 11: return "3";
            case 18: return "18";
            case 19: return "19";
            default: return string.Empty;
        }
    }

    /// <summary>
    /// Linear scan by color id; returns null for a color that was absent at Init.
    /// </summary>
    public ColorContent GetColor(ColorLibItem color) {
        foreach (var kvp in colorDict) {
            if (kvp.Key == color.id) return kvp.Value;
        }
        return null;
    }

    /// <summary>
    /// Uses the indexer, so an id that was not in guidableGemList at Init throws
    /// KeyNotFoundException.
    /// </summary>
    public RuneContent GetRune(int gemID) {
        return runeDict[gemID];
    }

    public void InitHungryCat(int phaseCount) {
        this.HungryCatContent = new HungryCatContent(phaseCount);
    }

    /// <summary>
    /// The null checks are needed because Init calls Clear before these objects are first created;
    /// the dictionaries keep their entries.
    /// </summary>
    public void Clear() {
        foreach (var cc in this.colorDict.Values) {
            cc.Clear();
        }
        foreach (var rc in this.runeDict.Values) {
            rc.Clear();
        }
        if (specialEffect != null) specialEffect.Clear();
        if (cellContent != null) cellContent.Clear();
        if (movableGarbageContent != null) movableGarbageContent.Clear();
        if (antilineGarbageContent != null) antilineGarbageContent.Clear();
        if (this.HungryCatContent != null) this.HungryCatContent.Clear();
    }
}
