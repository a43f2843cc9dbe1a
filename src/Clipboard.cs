/*
 * Copies a string to the Android clipboard as plain text labeled "text". The work happens inside a
 * runnable posted to the Unity activity's UI thread.
 */
using Garmerel.Native.Crossplatform;
using UnityEngine;

public class Clipboard : MonoBehaviour
{
    public static void Push(string message)
    {
        AndroidJavaObject activity = DeviceInfo.Android.GetUnityActivity();
        //На андроиде вызвать буфер обмена можно только из главной нити выполнения
        activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                // The lambda captures message and reads it when the UI thread runs, which may be
                // after Push has returned.
                AndroidJavaObject clipboard = activity.Call<AndroidJavaObject>("getSystemService", "clipboard");
                AndroidJavaClass clipData = new AndroidJavaClass("android.content.ClipData");
                AndroidJavaObject clip = clipData.CallStatic<AndroidJavaObject>("newPlainText", "text", message);
                clipboard.Call("setPrimaryClip", clip);
            }));
    }
}
