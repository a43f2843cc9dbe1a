/// <summary>
/// One alert for the map: the title and the text of its info window.
/// </summary>
public class MapAlertItem
{
    public string title;
    public string message;

    public MapAlertItem(string title, string message)
    {
        this.title = title;
        this.message = message;
    }
}
