using System;
using UnityEngine;

/// <summary>
/// Manage all operations with SuperSale.ru apllication
/// </summary>
public class SupersaleManager
{
    private static SupersaleManager _instance;

    /// <summary>
    /// Constructor
    /// </summary>
    private SupersaleManager()
    {
        // Values come from Controls, so Controls.instance must exist on first access to Instance.
        Initialization();
    }

    /// <summary>
    /// Money count that player gots for installing SuperSale application
    /// </summary>
    public int RewardValue { get; private set; }

    /// <summary>
    /// Instance of SupersaleManager
    /// </summary>
    public static SupersaleManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SupersaleManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Default values
    /// </summary>
    private void DefaultInitialization()
    {
        _appParameter = "me.supersale.app";
        RewardValue = 111;
    }

    /// <summary>
    /// Set parameters form controls
    /// </summary>
    private void Initialization()
    {
        _appParameter = Controls.instance.supersaleAndroidBundleId;
        RewardValue = Controls.instance.supersaleRewardValue;
        Debug.Log("Supersale: _appParameter = " + _appParameter);
    }

    /// <summary>
    /// Player gets money for installing SuperSale application
    /// </summary>
    public void GiveReward()
    {
        // The flag lives in UserData, so the reward is paid once per save. Save(true) persists the
        // flag together with the coins.
        if (RewardGiven)
        {
            Debug.LogWarning("Reward for SuperSale app has already given!");
            return;
        }
        RewardGiven = true;

        // Pays in the currency at index 2 of CurrencyLibrary.
        UserData.instance.money.AddCount(CurrencyLibrary.instance.GetItem(2).name, RewardValue);
        UserData.instance.Save(true);
    }

    /// <summary>
    /// Installation link
    /// </summary>
    public string AppUrl
    {
        get
        {
            return "market://details?id=" + _appParameter;
        }
    }

    private string _appParameter;

    /// <summary>
    /// Is application SuperSale already installed
    /// </summary>
    public bool IsAppInstalled
    {
        get
        {
            return Garmerel.Native.Crossplatform.DeviceInfo.IsAppInstalled(_appParameter);
        }
    }

    /// <summary>
    /// Check availability of Supersale
    /// </summary>
    public void CheckSupersaleAvailability(Action<bool> OnCheckDone)
    {
        if (OnCheckDone == null)
        {
            Debug.LogError("CheckSupersaleAvailability: OnCheckDone is null!");
            return;
        }

        // Reward already is given
        if (RewardGiven || !Controls.instance.supersaleIsOn)
        {
            Debug.Log("CheckSupersaleAvailability: is not available! " +
                "RewardGiven = " + RewardGiven + ", supersaleIsOn = " + Controls.instance.supersaleIsOn);
            OnCheckDone(false);
            return;
        }
        
        var country = UserData.instance.country;
        Debug.Log("CheckSupersaleAvailability: platform country is " + country);
        // "0" is treated like a missing country. The comparison ignores case, e.g. "RU" and
        // "Russia" both match.
        if (!string.IsNullOrEmpty(country) && country != "0")
        {
            bool isRussia = (country.ToLower() == "ru" || country.ToLower() == "russia" || country.ToLower() == "россия");
            OnCheckDone(isRussia);
            return;
        }

        Action<string> OnLocationDetected = (string code) =>
        {
            Debug.Log("CheckSupersaleAvailability: country code is " + code);

            if (code.ToLower() == "ru")
            {
                OnCheckDone(true);
                return;
            }

            Debug.Log("CheckSupersaleAvailability: System Language is " +
                Application.systemLanguage);
            OnCheckDone(Application.systemLanguage == SystemLanguage.Russian);
        };
        // No country is known, so there is no code: the handler goes by the system language.
        OnLocationDetected(string.Empty);
    }

    /// <summary>
    /// Backed by UserData, so the value follows whichever save is loaded.
    /// </summary>
    public bool RewardGiven
    {
        get
        {
            return UserData.instance.supersaleRewardGiven;
        }
        private set
        {
            UserData.instance.supersaleRewardGiven = value;
        }
    }
}
