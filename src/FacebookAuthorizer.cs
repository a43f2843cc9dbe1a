/*
 * Drives a Facebook sign-in from a UI button. Authorize waits for NetworkChecker to confirm a
 * connection, then SocialLogin disables the button's collider, shows loading and sets
 * Main.instance.saveBlock before calling UserData.IsOnVirality. On success the flow continues to
 * PlatformFB sign-in, an optional cloud load, and a friends refresh. That refresh finally hides
 * loading, calls the success callback and clears saveBlock. Each failure branch re-enables the
 * collider, hides loading and clears saveBlock.
 */
using System;
using UnityEngine;
using Garmerel.Native.Crossplatform.Cloud;

public class FacebookAuthorizer
{
    private   GameObject            _authorizeButton;
    /// <summary>
    /// Called at most once, because FinishLoadFb sets it to null after calling it.
    /// </summary>
    private   Action<bool, string>  _successAction;
    private   Action<bool>          _failAction;

    public FacebookAuthorizer(GameObject authorizeButton, Action<bool, string> onComplete, Action<bool> failAction = null)
    {
        _authorizeButton = authorizeButton;
        _successAction   = onComplete;
        _failAction      = failAction;
    }

    public void Authorize()
    {
        NetworkChecker.CheckConnection(SocialLogin);
    }

    private void SocialLogin()
    {
        if (_authorizeButton)
            _authorizeButton.GetComponent<Collider>().enabled = false;

        // Cleared here and set back to true at the end of OnSignInSuccess, whichever branch runs
        // there.
        UserData.instance.isCloudChainInited = false;
        Debug.Log("=== isCloudChainInited set to " + UserData.instance.isCloudChainInited);

        WindowsManager.instance.ShowLoading();

        Main.instance.saveBlock = true;
        Action onSuccess = () =>
        {
            PlatformFB.Instance.SignIn(OnSignInSuccess, OnSignInFail);
        };
        Action onFailure = () =>
        {
            WindowsManager.instance.HideLoading();
            if (_authorizeButton)
                _authorizeButton.GetComponent<Collider>().enabled = true;
            if (_failAction != null)
                _failAction(false);
            Main.instance.saveBlock = false;
        };
        UserData.IsOnVirality(onSuccess, onFailure);
    }

    private void OnSignInSuccess(bool profileChange, string platform)
    {
        if (_authorizeButton)
            _authorizeButton.GetComponent<Collider>().enabled = true;

        string msg = string.Format("=== OnSignInSuccess. Platform: {0}; authSynced: {1}", SettingsManager.GetPlatform(), 
                                                                                              UserData.instance.isCloudAuthSynced);
        Debug.Log(msg);

        // Cloud data is loaded only on a non-local platform whose auth is not yet synced. The key
        // is a fixed prefix plus SettingsManager.GetId(), and FinishLoadFb is attached to
        // CloudDelegate.OnFinish. Otherwise FinishLoadFb runs at once with status None.
        if (!SettingsManager.IsPlatform(PlatformLocal.name) && !UserData.instance.isCloudAuthSynced)
        {
            CloudDelegate.OnFinish += FinishLoadFb;
            var cloudDelegate = GameObject.FindObjectOfType<CloudDelegate>();
            cloudDelegate.LoadFromCloud("indikot_fb" + SettingsManager.GetId());
        }
        else
            FinishLoadFb(CloudDelegate.ECloudStatusCode.None);

        UserData.instance.isCloudChainInited = true;

        Debug.Log("=== isCloudChainInited set to " + UserData.instance.isCloudChainInited);
    }

    /// <summary>
    /// isSyncError is passed straight to the fail callback, and the error window shows the
    /// localized title and connection-lost text.
    /// </summary>
    private void OnSignInFail(bool isSyncError)
    {
        if (_failAction != null)
            _failAction(isSyncError);

        WindowsManager.instance.HideLoading();
        Main.instance.saveBlock = false;

        if (_authorizeButton)
            _authorizeButton.GetComponent<Collider>().enabled = true;

        WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"),
                                LocaleManager.instance.GetItem("server-connection-lost"), null);
    }

    private void FinishLoadFb(CloudDelegate.ECloudStatusCode statusCode)
    {
        // statusCode is not read. Hiding the loader and releasing saveBlock both wait until
        // FriendsManager.Get calls back.
        Action onComplete = () =>
        {
            WindowsManager.instance.HideLoading();
            if (_successAction != null)
                _successAction(false, PlatformCurrent.GetName());
            _successAction = null;
            Main.instance.saveBlock = false;
        };
        FriendsManager.Get(true, onComplete);
    }
}
