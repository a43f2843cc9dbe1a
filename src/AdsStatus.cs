/// <summary>
/// Which advertisements the player gets. Enabled (0) is every kind; NoInterstitional keeps only
/// the ads the player asks for (rewarded videos).
/// </summary>
public enum AdsStatus
{
    Enabled = 0,
    NoInterstitional = 1
}
