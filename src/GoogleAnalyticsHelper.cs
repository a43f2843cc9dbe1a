/// <summary>
/// Sends Google Analytics events and screen views and dispatches each hit at once, but only after
/// IsLoggingGranted, which returns false, so each log call returns before sending.
/// </summary>
public class GoogleAnalyticsHelper
{
    public static void LogEvent(string action, string button = "", int value = 1)
    {
        if (!IsLoggingGranted()) { return; }

        string category = GetCategory();

        GoogleAnalyticsV4.instance.LogEvent(category, action, button, value);
        GoogleAnalyticsV4.instance.DispatchHits();
    }

    public static void LogScreen(string name)
    {
        if (!IsLoggingGranted()) { return; }
        GoogleAnalyticsV4.instance.LogScreen(name);
        GoogleAnalyticsV4.instance.DispatchHits();
    }

    public static void LogFirstLevelScreens(LevelData level)
    {
        // Example: dotID 7 logs the screen "Level 7", while dotID 11 logs nothing.
        if (level.levelLib.dotID <= 10)
        {
            LogScreen("Level " + level.levelLib.dotID);
        }
    }

    private static string GetCategory()
    {
        string platform = SettingsManager.GetPlatform();
        string category;

        // Any other platform, such as "fb" stored by PlatformFacebook, yields "Sync".
        if (platform == "local")
        {
            category = "Not sync";
        }
        else
        {
            category = "Sync";
        }

        return category;
    }

    public static bool IsLoggingGranted()
    {
        return false;
    }
}
