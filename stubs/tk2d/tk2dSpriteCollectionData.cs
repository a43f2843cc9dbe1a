// Stand-in for 2D Toolkit's tk2dSpriteCollectionData: a named collection that gives each sprite name a stable id.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public List<string> spriteNames = new List<string>();

    /// <summary>The id of a sprite name; a name not yet known is added, so ids stay stable.</summary>
    public int GetSpriteIdByName(string name)
    {
        int id = spriteNames.IndexOf(name);
        if (id >= 0) return id;
        spriteNames.Add(name);
        return spriteNames.Count - 1;
    }

    public string GetSpriteName(int id) => id >= 0 && id < spriteNames.Count ? spriteNames[id] : "";
}
