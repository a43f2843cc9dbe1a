/*
 * Puts the Android activity's decor view into a fixed system-UI visibility mode. EnableFullScreen
 * gets the current activity, its window and its decor view, keeps the view in the static
 * viewInstance, then posts Process to the UI thread, where the flags are applied.
 * HideNavigationBar runs that same sequence again when a single touch lifts.
 */
using UnityEngine;

public class AndroidUI : MonoBehaviour {
	/// <summary>
	/// Lets the static Process method be wrapped in an AndroidJavaRunnable for runOnUiThread.
	/// </summary>
	private delegate void ProcessPtr();
	private const int SYSTEM_UI_FLAG_HIDE_NAVIGATION = 2;
	private const int SYSTEM_UI_FLAG_LAYOUT_STABLE = 256;
	private const int SYSTEM_UI_FLAG_LAYOUT_HIDE_NAVIGATION = 512;
	private const int SYSTEM_UI_FLAG_LAYOUT_FULLSCREEN = 1024;
	private const int SYSTEM_UI_FLAG_IMMERSIVE = 2048;
	private const int SYSTEM_UI_FLAG_IMMERSIVE_STICKY = 4096;
	private const int SYSTEM_UI_FLAG_FULLSCREEN = 4;
	private const int SYSTEM_UI_FLAG_LOW_PROFILE = 1;
	private static AndroidJavaObject viewInstance;
	/// <summary>
	/// Runs on the Android UI thread. If EnableFullScreen has not stored a decor view yet, it only
	/// logs and changes nothing.
	/// </summary>
	private static void Process()
	{
		if (AndroidUI.viewInstance != null)
		{
			AndroidUI.viewInstance.Call("setSystemUiVisibility", new object[]
			{
				5894
			});
		}
		else
		{
			Debug.Log("Android view instance is null");
		}
	}
	public static void EnableFullScreen()
	{
		// Below API level 19 nothing happens: no view is captured and no runnable is posted.
		if (Garmerel.Native.Crossplatform.DeviceInfo.SDKVersion >= 19)
		{
			using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				AndroidJavaObject activity = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
				AndroidJavaObject window = activity.Call<AndroidJavaObject>("getWindow", new object[0]);
				AndroidUI.viewInstance = window.Call<AndroidJavaObject>("getDecorView", new object[0]);
				AndroidJavaRunnable androidJavaRunnable = new AndroidJavaRunnable(new AndroidUI.ProcessPtr(AndroidUI.Process).Invoke);
				activity.Call("runOnUiThread", new object[]
				{
					androidJavaRunnable
				});
			}
		}
	}
	public static void HideNavigationBar()
	{
		// Fires only when exactly one touch is down and that touch has just ended or been
		// canceled.
		if (Input.touchCount == 1 && (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled))
		{
			AndroidUI.EnableFullScreen();
		}
	}
}
