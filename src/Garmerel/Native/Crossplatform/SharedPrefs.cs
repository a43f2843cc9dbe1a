using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Garmerel.Native.Crossplatform
{
	/// <summary>
	/// The device's unique id, kept in a file of its own ("/Garmerel/IndikotFb_100.id" under the
	/// persistent data path) apart from the game's save. While an id is being made (isInvoked),
	/// work that needs it waits in a queue (AddCallback) and runs once the id is there.
	/// </summary>
	public static class SharedPrefs
	{
		private const string DIRECTORY = "/Garmerel";
		private const string FILE_NAME = "IndikotFb_100.id";

		private static readonly List<Action> callbacks = new List<Action>();

		public static string UniqueId { get; set; }

		public static bool isInvoked { get; private set; }

		/// <summary>
		/// Reads the stored id, if there is one.
		/// </summary>
		public static void Init()
		{
			string path = GetPath(DIRECTORY, FILE_NAME);
			UniqueId = File.Exists(path) ? File.ReadAllText(path).Trim() : string.Empty;
		}

		/// <summary>
		/// Makes and stores an id when there is none (the given one, or a new random one), then
		/// runs the callback and everything queued meanwhile.
		/// </summary>
		public static void GenerateUniqueId(string uniqueId, Action callback)
		{
			if (isInvoked)
			{
				AddCallback(callback);
				return;
			}
			if (string.IsNullOrEmpty(UniqueId))
			{
				isInvoked = true;
				UniqueId = string.IsNullOrEmpty(uniqueId) ? Guid.NewGuid().ToString("N") : uniqueId;
				Save(DIRECTORY, FILE_NAME, UniqueId);
				isInvoked = false;
			}
			if (callback != null)
			{
				callback();
			}
			RunCallbacks();
		}

		public static void AddCallback(Action callback)
		{
			if (callback != null)
			{
				callbacks.Add(callback);
			}
		}

		public static void Save(string directory, string fileName, string value)
		{
			string path = GetPath(directory, fileName);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, value);
		}

		private static string GetPath(string directory, string fileName)
		{
			return FileManager.GetPersistentDataPath() + directory + "/" + fileName;
		}

		private static void RunCallbacks()
		{
			List<Action> queued = new List<Action>(callbacks);
			callbacks.Clear();
			foreach (Action queuedCallback in queued)
			{
				queuedCallback();
			}
		}
	}
}
