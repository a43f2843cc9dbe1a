using UnityEngine;

/// <summary>
/// Local notifications of the device, through the game's Android notification plugin.
/// </summary>
public static class Notification
{
	private const string PLUGIN_CLASS = "com.garmerel.notification.LocalNotification";

	private static AndroidJavaClass plugin;

	public static void Init()
	{
		if (plugin == null)
		{
			plugin = new AndroidJavaClass(PLUGIN_CLASS);
		}
	}

	/// <summary>
	/// Shows title and text after delay seconds, even when the game is closed; a later call with the
	/// same id replaces it.
	/// </summary>
	public static void Send(int id, long delay, string title, string text)
	{
		Init();
		plugin.CallStatic("SetNotification", id, delay * 1000L, title, text);
	}

	public static void CancelAll()
	{
		Init();
		plugin.CallStatic("CancelAll");
	}
}
