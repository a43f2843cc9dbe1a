using System.Collections.Generic;

/// <summary>
/// The partner integration the player is in now (an IntegrationLibrary item, found by its text
/// id), and its reward: it is given once, when every level of the integration's zone is won and
/// their stars reach the integration's stars. Integrations whose reward was given are kept in
/// UserData.integrations.
/// </summary>
public class IntegrationsManager
{
    #region Constants
    /// <summary>
    /// Where the integration news window is opened from.
    /// </summary>
    public const int SHOW_FROM_MAIN_MAP = 0;
    public const int SHOW_FROM_BUTTON = 1;
    public const int SHOW_FROM_COMPLETE = 2;
    public const int SHOW_FROM_ADVERTISING_MAP = 3;
    #endregion

    private static IntegrationsManager _instance;

    public static IntegrationsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new IntegrationsManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Null when the player is in no integration.
    /// </summary>
    public IntegrationLibItem currentIntegration { get; private set; }

    /// <summary>
    /// Set when the player went to the integration from its news window; the map clears it on its
    /// next start.
    /// </summary>
    public bool tryGoToIntegrationFromWindow;

    /// <summary>
    /// An empty or unknown id leaves no current integration.
    /// </summary>
    public void SetCurrentIntegration(string integrationTextId)
    {
        currentIntegration = IntegrationLibrary.instance.GetIntegrationByTextId(integrationTextId);
    }

    public bool HasRewardAlreadyGiven(string integrationTextId)
    {
        return UserData.instance.integrations.Contains(integrationTextId);
    }

    /// <summary>
    /// Called when a level of an integration is won; the map shows the reward window next.
    /// </summary>
    public void TryGiveRewardForCurrentIntegration()
    {
        if (currentIntegration == null || HasRewardAlreadyGiven(currentIntegration.integrationId))
        {
            return;
        }

        int collectedStars = 0;
        List<int> levels = IntegrationLibrary.instance.GetZoneLevels(currentIntegration.zoneId);
        foreach (int level in levels)
        {
            var levelStatistics = UserData.instance.levelStatistics.GetStatistics(level);
            if (levelStatistics == null)
            {
                return;
            }
            collectedStars += levelStatistics.bestStarCount;
        }

        if (collectedStars < currentIntegration.stars)
        {
            return;
        }

        UserData.instance.integrations.Add(currentIntegration.integrationId);
        UserData.instance.ApplyDrops(currentIntegration.drops);
        UserData.instance.Save();
        MapUI.NeedShowIntegrationReward = true;
    }
}
