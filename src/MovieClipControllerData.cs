using System;
using System.Collections.Generic;

/// <summary>
/// The data of a MovieClipController: the animation atlas its clips are made from.
/// </summary>
[Serializable]
public class MovieClipControllerData
{
    public MovieClipAtlasData atlasData;
}

/// <summary>
/// The symbols of an exported animation atlas, and after Init the same symbols by name.
/// </summary>
[Serializable]
public class MovieClipAtlasData
{
    public List<Library> library = new List<Library>();

    public Dictionary<string, Library> libraryDict;

    /// <summary>
    /// Builds libraryDict once; a later symbol with the same name replaces an earlier one.
    /// </summary>
    public void Init()
    {
        if (libraryDict != null)
        {
            return;
        }

        libraryDict = new Dictionary<string, Library>();
        foreach (Library item in library)
        {
            libraryDict[item.name] = item;
        }
    }
}
