// Stands in for the Google Analytics plugin (GoogleAnalyticsV4): records each hit in the Unity log and sends
// nothing.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    static GoogleAnalyticsV4 current;

    /// <summary>The scene's tracker; made on first use when the scene has none.</summary>
    public static GoogleAnalyticsV4 instance
    {
        get
        {
            if (current == null)
            {
                var go = new GameObject("GAv4");
                DontDestroyOnLoad(go);
                current = go.AddComponent<GoogleAnalyticsV4>();
            }
            return current;
        }
    }

    void Awake() { if (current == null) current = this; }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) =>
        Debug.Log("[analytics] event " + eventCategory + "/" + eventAction + "/" + eventLabel + " " + value);
    public void LogScreen(string title) => Debug.Log("[analytics] screen " + title);
    public void DispatchHits() => Debug.Log("[analytics] dispatch");
}
