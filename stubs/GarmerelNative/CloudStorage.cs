// Stand-in for the device's cloud save storage that the game's native cloud plugin reaches (Google Play saved
// games / Amazon Whispersync on a device): one file per save name in the folder the setting cloud_path names
// (default <persistentDataPath>/cloud); two runs on other data folders given one cloud_path are two devices of one
// account's cloud. A save that was never written answers empty, as an account with no cloud save does.
using System.IO;
using UnityEngine;

namespace Garmerel.Native.Plugins
{
    public static class CloudStorage
    {
        static string PathOf(string saveName)
        {
            string folder = StandIn.Settings.Get("cloud_path");
            return Path.Combine(folder.Length > 0 ? folder : Path.Combine(Application.persistentDataPath, "cloud"), saveName);
        }

        /// <summary>The save stored under saveName, or "" when there is none.</summary>
        public static string Load(string saveName)
        {
            string file = PathOf(saveName);
            Debug.Log("[cloud] load " + saveName);
            return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
        }

        public static void Save(string saveName, string data)
        {
            string file = PathOf(saveName);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, data ?? string.Empty);
            Debug.Log("[cloud] save " + saveName);
        }
    }
}
