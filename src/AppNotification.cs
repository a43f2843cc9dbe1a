using UnityEngine;

/// <summary>
/// The game's notifications already shown in the device's notification tray.
/// </summary>
public static class AppNotification
{
	private const string PLUGIN_CLASS = "com.garmerel.notification.AppNotification";

	private static AndroidJavaClass plugin;

	/// <summary>
	/// Called when the game starts; the notifications that brought the player back are cleared.
	/// </summary>
	public static void Init()
	{
		plugin = new AndroidJavaClass(PLUGIN_CLASS);
		Clear();
	}

	public static void Clear()
	{
		if (plugin != null)
		{
			plugin.CallStatic("ClearAll");
		}
	}
}
