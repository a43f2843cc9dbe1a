/*
 * Builds a MovieClipRoot on a new GameObject for a named clip from the atlas library and hands it
 * the library lookup and the sprite collections keyed by name. It logs and returns null when no
 * clip of that name exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class MovieClipController : MonoBehaviour
{
	public MovieClipControllerData data;
	public List<tk2dSpriteCollectionData> scdList;
	
	private Dictionary<string, tk2dSpriteCollectionData> scdDict = new Dictionary<string, tk2dSpriteCollectionData>();

	public MovieClipRoot GetMovieClip (string name, int sortingOrder = 0, string maskName = "Default")
	{
		data.atlasData.Init ();
		
		Library library = FindMovieClipData (name);
        if (library == null)
		{
            Debug.Log ("Movie clip '" + name + "' not found!");
			return null;
		}

        GameObject go = new GameObject ();
        MovieClipRoot mc = go.AddComponent<MovieClipRoot>();
            
        mc.libraryDict = data.atlasData.libraryDict;
        mc.data = library;

        // This dictionary is a field shared by every root this controller creates; a later
        // collection with the same name replaces an earlier one.
        foreach (tk2dSpriteCollectionData scd in scdList)
        {
            scdDict[scd.name] = scd;
        }

        mc.scdDict = scdDict;
        mc.name = name;
        mc.sortingOrder = sortingOrder;
        mc.layerName = maskName;
        mc.root = mc;

		return mc;
	}

	private Library FindMovieClipData (string name)
	{
		// First library entry of clip type with that name, or null if none matches.
		return data.atlasData.library.Find (i => i.type == Library.TYPE_CLIP && i.name == name);
	}
}
