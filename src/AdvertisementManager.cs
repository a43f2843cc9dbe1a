using System;
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// The game's side of the advertisements: it creates the ad network's controller (Appodeal), shows
/// its ads, passes on their results, and keeps which ads the player gets (adsStatus) from the ads
/// part of the server's sync answer ("ads": "status" and the rewards "drops"), the bought ad
/// removal and the player's payments.
/// </summary>
public class AdvertisementManager
{
    #region Fields
    private static AdvertisementManager _instance;

    /// <summary>
    /// Null until InitAdvertisement; until then no ad is ready and a shown ad fails.
    /// </summary>
    private IAdv _adv;

    /// <summary>
    /// The status the server gave last; the player's own state (ads removed, paid) comes over it.
    /// </summary>
    private AdsStatus _serverAdsStatus = AdsStatus.Enabled;
    #endregion

    #region Properties
    public static AdvertisementManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AdvertisementManager();
            }
            return _instance;
        }
    }

    public AdsStatus adsStatus { get; private set; }

    /// <summary>
    /// True once a payment of this session has been counted in adsStatus. From then on a short sync
    /// only refreshes the ad rewards, so an older server answer does not undo the payment.
    /// </summary>
    public bool IsBankSynchronised { get; private set; }

    /// <summary>
    /// The result of a shown ad (Started when it opens, then how it ended).
    /// </summary>
    public event Action<AdResult> OnAdShownEventReceived;

    /// <summary>
    /// Whether an ad is ready, each time the network's controller is asked.
    /// </summary>
    public event Action<bool> OnReadyAdEventReceived;
    #endregion

    #region Methods
    public void InitAdvertisement()
    {
        AppodealController.CreateController();
        _adv = AppodealController.Instance;
        _adv.Init();
    }

    /// <summary>
    /// Whether an ad can be shown now; OnReadyAdEventReceived tells the same.
    /// </summary>
    public bool CheckReadyFlag()
    {
        if (_adv == null)
        {
            return false;
        }
        return _adv.CheckReadyFlag();
    }

    /// <summary>
    /// Whether the ad network is set up and has an ad ready.
    /// </summary>
    public bool CheckReady()
    {
        return CheckReadyFlag();
    }

    /// <summary>
    /// Shows the ad the player asked for (a video for a reward); the result comes through
    /// OnAdShownEventReceived.
    /// </summary>
    public void ShowAdvertisement()
    {
        if (_adv == null)
        {
            OnAdShownEventInvoke(AdResult.Failed);
            return;
        }
        _adv.ShowAd();
    }

    public void ShowInterstitial()
    {
        if (_adv == null)
        {
            return;
        }
        _adv.ShowInterstitial();
    }

    public void OnAdShownEventInvoke(AdResult result)
    {
        if (OnAdShownEventReceived != null)
        {
            OnAdShownEventReceived(result);
        }
    }

    public void OnReadyAdEventInvoke(bool isReady)
    {
        if (OnReadyAdEventReceived != null)
        {
            OnReadyAdEventReceived(isReady);
        }
    }

    /// <summary>
    /// Reads the ads part of a sync answer ("response.data.ads"): the ad rewards always, the status
    /// only when full. An answer without it changes nothing.
    /// </summary>
    public void UpdateAds(string syncResult, bool full)
    {
        JToken ads;
        try
        {
            ads = JToken.Parse(syncResult)["response"]["data"]["ads"];
        }
        catch (Exception)
        {
            Debug.Log("ads: no ads in the sync answer");
            return;
        }

        if (ads == null || ads.Type != JTokenType.Object)
        {
            return;
        }

        if (ads["drops"] != null && _adv != null)
        {
            _adv.UpdateDrop(ads["drops"].ToObject<AdvDropListItem[]>());
        }

        if (full)
        {
            UpdateAdsStatus(false, false, ads.ToString());
        }
    }

    /// <summary>
    /// Works out adsStatus again: a player who removed the ads or has paid gets no interstitials;
    /// otherwise the server's status counts.
    /// </summary>
    /// <param name="paid">The player has just paid: UserData.paid is set.</param>
    /// <param name="save">The user data is saved afterwards.</param>
    /// <param name="ads">The ads part of a sync answer, with the server's "status"; empty keeps the
    /// status the server gave last.</param>
    public void UpdateAdsStatus(bool paid, bool save, string ads = "")
    {
        if (paid)
        {
            UserData.instance.paid = true;
            IsBankSynchronised = true;
        }

        if (!string.IsNullOrEmpty(ads))
        {
            JToken status = JToken.Parse(ads)["status"];
            if (status != null)
            {
                _serverAdsStatus = (AdsStatus)(int)status;
            }
        }

        if (UserData.instance.adsCanceled || UserData.instance.paid)
        {
            adsStatus = AdsStatus.NoInterstitional;
        }
        else
        {
            adsStatus = _serverAdsStatus;
        }
        Debug.Log("ads: status = " + adsStatus);

        if (save)
        {
            UserData.instance.Save(true);
        }
    }

    /// <summary>
    /// Sets the status the player has bought (the ad removal), and saves.
    /// </summary>
    public void UpdateAdsStatus(AdsStatus status)
    {
        adsStatus = status;
        Debug.Log("ads: status = " + adsStatus);
        UserData.instance.Save(true);
    }

    /// <summary>
    /// Shows or hides the map's remove-ads button for the current status.
    /// </summary>
    public void UpdateCancelAdsBtn()
    {
        if (GlobalSceneManager.instance.IsMapScene() && MapUI.instance != null)
        {
            MapUI.instance.TryShowCancelAdsButton();
        }
    }
    #endregion
}
