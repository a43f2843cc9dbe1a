/*
 * Wraps social-platform actions for panels: login goes to FacebookAuthorizer, and a friend invite
 * sends a Facebook app request to the friend stored in the level data. The invite path starts the
 * Facebook SDK first when needed. It counts a response as sent only when that response carries a
 * request entry. On a sent request it calls the caller's success action, removes the friend from
 * both invite lists and records a request-life entry keyed by the friend's name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Newtonsoft.Json.Linq;
using Facebook.Unity;

public class SocialController
{
    private BaseFriendData _friend;
    private List<WindowSocialPanelView> _views = new List<WindowSocialPanelView>();

    /// <summary>
    /// Copies the given panels into the list; an empty argument list leaves it empty.
    /// </summary>
    public SocialController(params WindowSocialPanelView[] views)
    {
        foreach (var v in views)
        {
            _views.Add(v);
        }
    }

    /// <summary>
    /// A new authorizer is built for each call, and the callback receives its flag and string
    /// result.
    /// </summary>
    public void Auth(GameObject btn, Action<bool, string> callback)
    {
        FacebookAuthorizer auth = new FacebookAuthorizer(btn, callback);
        auth.Authorize();
    }

    public void AskFriend(Action onSuccess)
    {
        if (LevelScene.levelData.friendForInvite != null)
        {
            // Kept as a delegate so it can serve both as the FB.Init completion and as a direct
            // call when the SDK is already initialised.
            InitDelegate FBInitCallback = delegate ()
            {
                BaseFriendData friend = LevelScene.levelData.friendForInvite;
                string text = LocaleManager.instance.GetItem("come-play", "{friend.sex:sex}", friend.PlatformSex);
                FB.AppRequest(text, new string[] { friend.SocialId }, null, null, null, string.Empty, string.Empty, delegate (IAppRequestResult result) {
                    WindowsManager.instance.HideLoading();

                    // The raw result is parsed as JSON, and only a present "request" key counts as
                    // a sent invite, so any other response changes nothing.
                    JToken data = JToken.Parse(result.RawResult);
                    if (data["request"] != null)
                    {
                        if (onSuccess != null)
                        {
                            onSuccess();
                        }

                        LevelScene.levelData.friendsForInvite.Remove(friend);
                        LevelScene.levelData.notAppFriendsForInvite.Remove(friend);

                        // The key joins first and last name with no separator, so "Ann" and "Lee"
                        // give "AnnLee".
                        UserData.instance.AddFriendsRequestLife(friend.FirstName + friend.LastName);
                    }
                });
            };

            if (!FB.IsInitialized)
            {
                FB.Init(FBInitCallback);
            }
            else
            {
                FBInitCallback();
            }
        }
        else
        {
            // With no invite target set, only an info window is shown and no request is made.
            WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("no-friends-alert-title"), LocaleManager.instance.GetItem("no-friends-alert-description"));
        }
    }
}
