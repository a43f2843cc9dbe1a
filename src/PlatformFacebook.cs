/*
 * Facebook implementation of PlatformBase, built on the Facebook Unity SDK's static FB API. Each
 * entry point first makes sure the SDK is initialized, recording that in the shared static isInit,
 * then logs in if needed before its Graph request. LogIn goes through UserData.IsOnVirality,
 * forces a fresh login, and on success stores "fb" and the user id in SettingsManager. GetMe and
 * GetFriends parse their JSON responses into UserData fields and hand a list of friend ids to
 * OnGetAppFriendsDone.
 */
using System;
using System.Collections.Generic;
using Facebook;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = System.Object;

public class PlatformFacebook : PlatformBase
{
    public const string PERMISSIONS = "publish_actions, email, public_profile, user_friends";

    #region fields
    public static bool isInit;
    private static PlatformFacebook _instance;
    #endregion

    #region properties
    public static PlatformFacebook instance
    {

        get
        {
            if (_instance == null)
            {
                _instance = new PlatformFacebook();
            }
            return _instance;
        }
    }
    #endregion

    #region public funcs

    /// <summary>
    /// Logs the in.
    /// </summary>
    /// <param name="successCallback">Success callback.</param>
    /// <param name="failCallback">Fail callback.</param>
    public void LogIn(Action successCallback = null, Action failCallback = null)
    {

        // Built once per LogIn call, so both the first attempt and the retry after Init report to
        // the same callbacks; success is judged by FB.IsLoggedIn, not by the result argument.
        FacebookDelegate onLoginDone = (a) =>
            {

            if (FB.IsLoggedIn)
            {
                Debug.Log("LOGIN done: " + FB.UserId);
                ChangeProfile();
                if (successCallback != null)
                {
                    successCallback();
                }
            }
            else
            {
                if (failCallback != null)
                {
                    failCallback();
                }
            }        
        };



        UserData.IsOnVirality(delegate
        {
            InitDelegate onInitDone = delegate
            {
                isInit = true;
                // After initialization LogIn restarts from the top, so IsOnVirality runs again
                // before the login, now with isInit true.
                LogIn(successCallback, failCallback);
            };
            if (isInit)
            {
                // An existing session is logged out first, so each login here asks for the
                // permissions anew.
                if (FB.IsLoggedIn)
                    FB.Logout();
                FB.Login(PERMISSIONS, onLoginDone);
            }
            else
            {
                FB.Init(onInitDone, null);
            }
        });
    }

    public override String GetName()
    {
        return "fb";
    }

    public override String GetUserId()
    {
        // When logged out, returns the id SettingsManager stored last, so an earlier login's id is
        // still reported.
        if (FB.IsLoggedIn)
        {
            return FB.UserId;
        }
        else
        {
            return SettingsManager.GetId();
        }
    }

    public override void ChangeProfile()
    {
        SettingsManager.SetPlatform(GetName());
        SettingsManager.SetId(GetUserId());
    }
    #endregion


    #region ISocial:getme


    public override void GetMe()
    {
        Action getMe = delegate
        {
            if (!FB.IsLoggedIn)
            { 
                // The login result is ignored; the Graph request goes out either way, and its
                // callback handles any error.
                FB.Login(PERMISSIONS, delegate(FBResult res)
                { 
                    FB.API("/me?fields=id,first_name,last_name,picture.height(50).width(50),gender,location", 
                           HttpMethod.GET, FacebookGetMeCallback); 
                });
            }
            else
            {
                FB.API("/me?fields=id,first_name,last_name,picture.height(50).width(50),gender,location",
                       HttpMethod.GET, FacebookGetMeCallback);
            }

        };

        if (!isInit)
        {
            FB.Init(delegate { isInit = true; getMe(); });
        }
        else
        {
            getMe();
        }
    }


    private void FacebookGetMeCallback(FBResult result)
    {
        // On error, saved user data is reloaded and an empty friend list is reported, so code
        // waiting on OnGetAppFriendsDone still gets an answer.
        if (result.Error != null)
        {
            Debug.Log("LOGIN getMeDone token==null");
            UserData.instance.LoadFromSave();

            OnGetAppFriendsDone(new List<string>());
        }
        else
        {
            Debug.Log("LOGIN getMeDone token!=null");

            JToken token = JToken.Parse(result.Text);
            Debug.Log("GET ME DONE SOCIAL ID = " + (string)token["id"]);

            UserData.instance.socialID = (string)token["id"];
            UserData.instance.firstName = (string)token["first_name"];

            string countryTemp = string.Empty;
            string cityTemp = string.Empty;

            if (token["location"] != null)
            {
                // The location name is split on commas: "A, B" gives countryTemp "A" and cityTemp
                // "B", and with no comma only countryTemp is set.
                string locationName = (string)token["location"]["name"];

                string[] locations = locationName.Split(new char[] { ',' });

                countryTemp = locations[0].Trim();

                if (locations.Length > 1)
                {
                    cityTemp = locations[1].Trim();
                }
            }

            UserData.instance.lastName = (string)token["last_name"];
            UserData.instance.sex = (string)token["gender"];

            UserData.instance.avatar = (string)token["picture"]["data"]["url"];

            // Friends are requested only after a successful profile fetch; the error branch
            // reports the empty list directly.
            TryGetFriends();
        }
    }


    #endregion


    #region ISocial:getfriends

    public override void GetFriends()
    {
        Action getFriends = delegate
        {
            if (!FB.IsLoggedIn)
            {
                FB.Login(PERMISSIONS, delegate(FBResult res)
                    { FB.API("/me/friends?fields=id", HttpMethod.GET, FacebookGetAppFriendsCallback); });
            }
            else
            {
                FB.API("/me/friends?fields=id", HttpMethod.GET, FacebookGetAppFriendsCallback);
            }
        };

        if (!isInit)
        {
            FB.Init(delegate { isInit = true; getFriends(); });
        }
        else
        {
            getFriends();
        }
    }

    private void FacebookGetAppFriendsCallback(FBResult result)
    {
        JToken token = JToken.Parse(result.Text);
        List<string> appFriendsIds = new List<string>();

        Debug.Log("FacebookGetAppFriendsCallback:");

        // A response with no data key yields an empty list rather than an exception.
        foreach (JToken id in token["data"] ?? new JArray())
        {
            appFriendsIds.Add((string)id["id"]);
        }

        Debug.Log("APP FRIENDS COUNT = " + appFriendsIds.Count);

        OnGetAppFriendsDone(appFriendsIds);
    }

    #endregion
}
