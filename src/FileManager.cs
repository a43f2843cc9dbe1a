/*
 * Gives the app's persistent data folder and reports whether a file exists at a path.
 */
using System.IO;
using UnityEngine;

public static class FileManager
{
    public static string GetPersistentDataPath()
    {
        return Application.persistentDataPath;
    }

    public static bool GetFileExists(string path)
    {
        return File.Exists(path);
    }
}
