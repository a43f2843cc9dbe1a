using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// The news of the last sync; the map shows them one at a time in the news window.
/// </summary>
public class NewsManager
{
    private static NewsManager _instance;

    public static NewsManager instance
    {
        get { return _instance ?? (_instance = new NewsManager()); }
    }

    private List<NewsData> news = new List<NewsData>();

    /// <summary>
    /// Replaces the news with the sync answer's list; a missing list leaves none.
    /// </summary>
    public void Load(JToken data)
    {
        news.Clear();

        if (data == null || data.Type != JTokenType.Array)
            return;

        foreach (JToken item in data)
        {
            news.Add(new NewsData(item));
        }
    }

    /// <summary>
    /// Shows the next news item, which is then dropped; the callback runs when its window closes,
    /// or at once when there is nothing to show.
    /// </summary>
    public void ShowNews(Action callback)
    {
        if (news.Count == 0)
        {
            if (callback != null)
                callback();
            return;
        }

        NewsData item = news[0];
        news.RemoveAt(0);
        WindowsManager.instance.ShowNews(item, callback);
    }
}
