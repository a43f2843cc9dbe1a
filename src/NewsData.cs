using Newtonsoft.Json.Linq;

/// <summary>
/// One news item of the server's sync answer: {title, description, picture, link}.
/// </summary>
public class NewsData
{
    public string title;

    public string description;

    public string pictureURL;

    /// <summary>
    /// Opened by the news window's button.
    /// </summary>
    public string link;

    public NewsData(JToken data)
    {
        title = (string)data["title"];
        description = (string)data["description"];
        pictureURL = (string)data["picture"];
        link = (string)data["link"];
    }
}
