/*
 * Copies a string to the Android clipboard: Push gets the Unity activity and, on its UI thread,
 * sets a plain-text ClipData with the label "text" as the primary clip.
 */
using UnityEngine;

namespace Garmerel.Native.Crossplatform
{
	public class Clipboard : MonoBehaviour
	{
		public static void Push(string message)
		{
			AndroidJavaObject activity = DeviceInfo.Android.GetUnityActivity();
			activity.Call("runOnUiThread", new AndroidJavaRunnable(() => {
				AndroidJavaObject clipboard = activity.Call<AndroidJavaObject>("getSystemService", "clipboard");
				AndroidJavaClass clipData = new AndroidJavaClass("android.content.ClipData");
				AndroidJavaObject clip = clipData.CallStatic<AndroidJavaObject>("newPlainText", "text", message);
				clipboard.Call("setPrimaryClip", clip);
			}));
		}
	}
}
