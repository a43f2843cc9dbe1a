using System.Collections.Generic;

/// <summary>
/// Messages waiting for the map: whoever has news for the player (a level win, for example) adds it here, and the
/// map UI shows them one by one, in the order they came, when it opens.
/// </summary>
public class MapAlerts
{
    private static MapAlerts _instance;

    public static MapAlerts instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MapAlerts();
            }
            return _instance;
        }
    }

    private readonly Queue<MapAlertItem> alerts = new Queue<MapAlertItem>();

    /// <summary>
    /// The alerts not shown yet.
    /// </summary>
    public int Count
    {
        get { return alerts.Count; }
    }

    public void Add(string title, string message)
    {
        alerts.Enqueue(new MapAlertItem(title, message));
    }

    /// <summary>
    /// Takes the oldest alert off the queue; null when none is left.
    /// </summary>
    public MapAlertItem GetAlert()
    {
        if (alerts.Count == 0)
        {
            return null;
        }
        return alerts.Dequeue();
    }
}
