/// <summary>
/// An advertisement network's controller, as AdvertisementManager drives it.
/// </summary>
public interface IAdv
{
    void Init();

    /// <summary>
    /// Shows the ad the player asked for; the result comes through AdvertisementManager.OnAdShownEventInvoke.
    /// </summary>
    void ShowAd();

    void ShowInterstitial();

    /// <summary>
    /// The rewards an ad may give, picked by weight.
    /// </summary>
    void UpdateDrop(AdvDropListItem[] drops);

    bool CheckReadyFlag();
}
