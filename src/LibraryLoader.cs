/*
 * Lazily creates a single LibraryLoader: the first access to Instance builds a GameObject named
 * LibraryLoader, adds this component and caches it.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class LibraryLoader : MonoBehaviour 
{
    private static LibraryLoader _instance;

    public static LibraryLoader Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (new GameObject("LibraryLoader")).AddComponent<LibraryLoader>();
            }
            return _instance;
        }
    }

    public int LibrariesCount { get; set; }
}
