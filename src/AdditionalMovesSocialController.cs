/*
 * Picks a random invitable Facebook friend to show on the additional-moves window and sends that
 * friend an app request. TryLoadSocialFriend initialises Facebook if needed. Through
 * UserData.IsOnVirality it then queries invitable friends, but only while settings are
 * synchronized, internet is available and help was not yet asked for the level. OnFilterGet fills
 * viralityFriendId and the view's avatar and name label. AskFriend later sends the request to that
 * stored id and marks the level's help as asked.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;
using Facebook;

public class AdditionalMovesSocialController
{
    AdditionalMovesWindowView view;
    LevelData levelData;

    public AdditionalMovesSocialController(LevelData levelData, AdditionalMovesWindowView view)
    {
        this.levelData = levelData;
        this.view = view;
    }

    public string viralityFriendId { get; private set; }

    bool IsAuth
    {
        get
        {
            return SettingsManager.IsSynchronized();
        }
    }

    public void TryLoadSocialFriend()
    {
        Action getInviteFriends = () =>
        {
            UserData.IsOnVirality(() =>
            {
                if (IsAuth && InternetHelper.Available() && !levelData.helpAsked)
                {
                    FB.API("/me/invitable_friends?fields=id,first_name,last_name,picture.height(50).width(50)", HttpMethod.GET,
                        OnFilterGet);
                }
            });
        };

        // Facebook is initialised on first use. The friend request only runs after the init
        // callback sets PlatformFB.isInit.
        if (!PlatformFB.isInit)
        {
            FB.Init(delegate
            {
                PlatformFB.isInit = true;
                getInviteFriends();
            });
        }
        else
        {
            getInviteFriends();
        }
    }

    void OnFilterGet(FBResult result)
    {
        // Null, error and empty-text results are only logged, leaving viralityFriendId and the
        // view unchanged.
        if (result == null || result.Error != null || result.Text == string.Empty)
        {
            Debug.Log(result);
            return;
        }

        var list = JToken.Parse(result.Text);

        var ids = new List<string>();
        var urls = new List<string>();
        var names = new List<string>();
        var lastNames = new List<string>();

        // The four lists are filled in step, so one index selects the id, picture url, first name
        // and last name of the same entry.
        foreach (var el in list["data"])
        {
            ids.Add(el["id"].ToString());
            urls.Add(el["picture"]["data"]["url"].ToString());
            names.Add(el["first_name"].ToString());
            lastNames.Add(el["last_name"].ToString());
        }

        if (ids.Count != 0)
        {
            // The int overload of Random.Range excludes the upper bound, so with 5 friends the
            // index runs from 0 to 4.
            var index = UnityEngine.Random.Range(0, ids.Count);
            viralityFriendId = ids[index];
            view.ViralityFriendAvatar.url = urls[index];
            view.AskPanel.PanelLabel.text = names[index] + " " + lastNames[index];
            view.AskPanel.PanelLabel.CheckFriendsNameHasNotSupportedSymbols();
            view.ViralityFriendAvatar.gameObject.SetActive(true);
        }
    }

    public void Auth(GameObject btn, Action onSuccess)
    {
        // The authorizer's two result arguments are dropped, and onSuccess runs with no arguments.
        new FacebookAuthorizer(btn, (isChange, platform) => onSuccess()).Authorize();
    }

    public void AskFriend(Action onSuccess)
    {
        var text = LocaleManager.instance.GetItem("come-play");

        WindowsManager.instance.ShowLoading();

        FB.AppRequest(text, new[] { viralityFriendId },
            null,
            null,
            null,
            string.Empty,
            string.Empty,
            (result) =>
            {
                WindowsManager.instance.HideLoading();

                var list = JToken.Parse(result.Text);

                // helpAsked is set whenever the callback runs, while onSuccess runs only when the
                // response JSON has a "request" key.
                levelData.helpAsked = true;

                if (list["request"] != null)
                {
                    onSuccess();
                }
            });
    }
}
