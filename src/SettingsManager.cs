using UnityEngine;

/// <summary>
/// Device-wide settings kept in PlayerPrefs: the signed-in platform and id, whether the account is
/// synchronized with the server, the first run and the orientation lock.
/// </summary>
public static class SettingsManager
{
    private const string PLATFORM_KEY = "settings_platform";
    private const string ID_KEY = "settings_id";
    private const string SYNCHRONIZED_KEY = "settings_synchronized";
    private const string SYNCHRONIZED_ACCOUNT_KEY = "settings_synchronized_account";
    private const string FIRST_RUN_COMPLETED_KEY = "settings_first_run_completed";
    private const string SCREEN_ORIENTATION_KEY = "settings_screen_orientation";

    /// <summary>
    /// "local" until a social sign-in stores its platform.
    /// </summary>
    public static string GetPlatform()
    {
        return PlayerPrefs.GetString(PLATFORM_KEY, "local");
    }

    public static void SetPlatform(string platform)
    {
        PlayerPrefs.SetString(PLATFORM_KEY, platform);
    }

    public static bool IsPlatform(string platform)
    {
        return GetPlatform() == platform;
    }

    /// <summary>
    /// The player's id on the platform; "0" when there is none.
    /// </summary>
    public static string GetId()
    {
        return PlayerPrefs.GetString(ID_KEY, "0");
    }

    public static void SetId(string id)
    {
        PlayerPrefs.SetString(ID_KEY, id);
    }

    public static bool IsSynchronized()
    {
        return PlayerPrefs.GetInt(SYNCHRONIZED_KEY, 0) == 1;
    }

    public static void SetSynchronized(bool synchronized)
    {
        PlayerPrefs.SetInt(SYNCHRONIZED_KEY, synchronized ? 1 : 0);
    }

    /// <summary>
    /// The account the server last synced, as "platform_id"; empty before the first sync.
    /// </summary>
    public static string GetSynchronizedAccount()
    {
        return PlayerPrefs.GetString(SYNCHRONIZED_ACCOUNT_KEY, string.Empty);
    }

    public static void SetSynchronizedAccount(string account)
    {
        PlayerPrefs.SetString(SYNCHRONIZED_ACCOUNT_KEY, account);
    }

    public static void SetFirstRunCompleted(bool completed)
    {
        PlayerPrefs.SetInt(FIRST_RUN_COMPLETED_KEY, completed ? 1 : 0);
    }

    /// <summary>
    /// The orientation is locked when a fixed one is saved; AutoRotation (the default) means
    /// unlocked.
    /// </summary>
    public static bool IsOrientationLocked()
    {
        return GetScreenOrientationFromSave() != ScreenOrientation.AutoRotation;
    }

    public static ScreenOrientation GetScreenOrientationFromSave()
    {
        return (ScreenOrientation)PlayerPrefs.GetInt(SCREEN_ORIENTATION_KEY, (int)ScreenOrientation.AutoRotation);
    }

    public static void SetScreenOrientation(ScreenOrientation orientation)
    {
        PlayerPrefs.SetInt(SCREEN_ORIENTATION_KEY, (int)orientation);
    }

    /// <summary>
    /// Gives the screen back its rotation after a window closes, unless the player locked it.
    /// </summary>
    public static void UnlockOrientation()
    {
        if (!IsOrientationLocked())
        {
            Screen.orientation = ScreenOrientation.AutoRotation;
        }
    }
}
