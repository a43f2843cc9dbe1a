using System;
using Newtonsoft.Json.Linq;
using TALTETRA;
using UnityEngine;

/// <summary>
/// Asks the game server for the lowest app version it still serves. An older app gets the update
/// prompt and the loading stops there (the back key then quits); otherwise, and when the server
/// cannot be reached, loading goes on.
/// </summary>
public static class AppVersionChecker
{
	/// <summary>
	/// Set when the server asks for a newer app than this one.
	/// </summary>
	public static bool IsAppNeedUpdate { get; private set; }

	public static void Check(Action onSuccess)
	{
		if (!Garmerel.Native.Crossplatform.DeviceInfo.IsNetworkAvailable())
		{
			onSuccess();
			return;
		}

		Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);

		Query q = new Query();
		q.Add("method", "app_version");
		q.Add("action", "check");
		q.Add("platform", "android");
		q.Add("app_version", Garmerel.Native.Crossplatform.DeviceInfo.BundleVersion);

		Main.instance.server.SendRequest(q, (Request.ResponseStatus status, string response) =>
		{
			string version = null;
			if (status == Request.ResponseStatus.SUCCESS)
			{
				try
				{
					JToken data = JToken.Parse(response)["response"]["data"];
					version = data != null ? (string)data["version"] : null;
				}
				catch (Exception e)
				{
					Debug.LogError("App version check: can't parse the answer: " + e);
				}
			}

			IsAppNeedUpdate = version != null && CompareVersions(Garmerel.Native.Crossplatform.DeviceInfo.BundleVersion, version) < 0;

			if (IsAppNeedUpdate)
			{
				// The loading stops before its chain creates the library, so the prompt's strings come from the shipped one.
				LibraryManager.instance.CreateLibrary(null);
				WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-alert-title"), LocaleManager.instance.GetItem("app-need-update"), () =>
				{
					Application.OpenURL(Main.playStoreLink);
				});
				return;
			}

			onSuccess();
		});
	}

	/// <summary>
	/// Compares dotted versions part by part as numbers ("1.10" is after "1.9"); a missing part
	/// counts as 0.
	/// </summary>
	private static int CompareVersions(string a, string b)
	{
		string[] partsA = a.Split('.');
		string[] partsB = b.Split('.');
		for (int i = 0; i < Math.Max(partsA.Length, partsB.Length); i++)
		{
			int numberA = 0;
			int numberB = 0;
			if (i < partsA.Length)
			{
				int.TryParse(partsA[i], out numberA);
			}
			if (i < partsB.Length)
			{
				int.TryParse(partsB[i], out numberB);
			}
			if (numberA != numberB)
			{
				return numberA.CompareTo(numberB);
			}
		}
		return 0;
	}
}
