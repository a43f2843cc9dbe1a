using Newtonsoft.Json.Linq;
using PFExtensions;

/// <summary>
/// The catch-me chase: a kitten runs ahead of the player on the map over level_count levels; the
/// player who wins the target level before the chase time is over catches it and gets the reward.
/// Then a cooldown follows before the next chase. The chase starts only above level_min.
/// </summary>
public class CatchMeManager
{
    private static CatchMeManager _instance;

    public static CatchMeManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CatchMeManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Set by MapScene: true when the kitten has just been put at the start of a new path and has
    /// to run along it; false when it waits at the target of a chase already running.
    /// </summary>
    public bool NeedToRun;

    private readonly CatchMeSettings settings = new CatchMeSettings();

    public CatchMeSettings GetSettings()
    {
        return settings;
    }

    /// <summary>
    /// Called when a level is won. A level of the kitten's path counts down the levels left; the
    /// target level won in time gives the reward, shown by the map's popup queue, and starts the
    /// cooldown.
    /// </summary>
    public void TryGiveReward(int dotID)
    {
        CatchMeData catchMe = UserData.instance.catchMe;
        if (!catchMe.IsStarted || catchMe.IsCooldown || (!catchMe.KittenPath.ContainsKey(dotID) && dotID != catchMe.TargetLevel))
        {
            return;
        }

        if (!catchMe.IsTimeLeft())
        {
            catchMe.ChaseEndTime = PFExtension.GetTimestamp();
            catchMe.IsCooldown = true;
            UserData.instance.Save();
            return;
        }

        catchMe.LevelsLeft = catchMe.TargetLevel - dotID;

        if (dotID >= catchMe.TargetLevel)
        {
            catchMe.LevelsLeft = 0;
            catchMe.ChaseEndTime = PFExtension.GetTimestamp();
            catchMe.IsCooldown = true;
            UserData.instance.ApplyDrops(settings.drops);
            MapUI.NeedShowCatchMeRewardPopup = true;
        }

        UserData.instance.Save();
    }
}

/// <summary>
/// The tuning of the catch-me chase. Times are in seconds.
/// </summary>
public class CatchMeSettings
{
    /// <summary>
    /// The chase starts only once the current level's dot id is above this.
    /// </summary>
    public int level_min = 8;
    /// <summary>
    /// How many levels the kitten runs ahead.
    /// </summary>
    public int level_count = 5;
    public int chase_time = 24 * 60 * 60;
    public int cooldown_time = 24 * 60 * 60;
    /// <summary>
    /// The reward for catching the kitten.
    /// </summary>
    public Drops drops = new Drops(JToken.Parse("[{\"type\":\"money\",\"count\":10}]"));
}
