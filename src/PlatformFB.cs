/*
 * Implements the Facebook side of the platform through the Facebook Unity SDK and Graph API. Most
 * operations first make sure the SDK is initialized and the user is logged in with
 * READ_PERMISSIONS. They then issue a Graph request whose callback parses RawResult as JSON.
 * During sign-in, LogIn saves the Facebook id through ChangeProfile, and GetMe fills UserData from
 * /me and calls TryGetFriends. The friends reply then reaches OnGetAppFriendsDone, which hands off
 * to the server sync in PlatformBase. Pending callbacks and the group id live in fields of the
 * singleton, so a second request of the same kind replaces the first one's callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class PlatformFB : PlatformBase
{
    public static string name = "fb";

    /// <summary>
    /// Requested by each login in this class, including the logins retried inside GetMe,
    /// GetFriends, GetFriendsInvite and IsMemberGroup.
    /// </summary>
    public readonly List<string> READ_PERMISSIONS = new List<string>
    {
        "email",
        "public_profile",
        "user_friends"
    };

    public readonly List<string> WRITE_PERMISSIONS = new List<string>
    {
        "publish_actions"
    };

    /// <summary>
    /// Result list filled by Notification and GetInfo. It is cleared when each app-request reply
    /// arrives, and this same instance is handed to callers.
    /// </summary>
    private List<SocialResponse> _socialResponse = new List<SocialResponse>();

    /// <summary>
    /// Set from FB.IsInitialized in Init, and to true when an SDK init completes in Init or LogIn.
    /// </summary>
    public static bool isInit;
    /// <summary>
    /// Null when GetFriends is reached through the sign-in chain; the result then goes to
    /// OnGetAppFriendsDone instead.
    /// </summary>
    private Action<List<JToken>> _getFriendsCallback;
    private Action<List<JToken>> _inviteFriends;
    private Action<bool> _groupIsMemberCallback;
    private string _groupId;
    private Action<bool> _joinGroupCallback;

    #region Singleton

    private static PlatformFB _instance;

    /// <summary>
    /// Lazily created instance that PlatformCurrent uses for the "fb" code; the callback fields
    /// belong to this instance.
    /// </summary>
    public static PlatformFB Instance
    {
        get { return _instance ?? (_instance = new PlatformFB()); }
    }

    public PlatformFB()
    {
    }

    #endregion

    /// <summary>
    /// Refreshes isInit from the SDK. When the SDK is already initialized, the callback runs
    /// synchronously; otherwise it runs after FB.Init completes and the app activation event is
    /// logged.
    /// </summary>
    public override void Init(Action callback)
    {
        isInit = FB.IsInitialized;

        if (!isInit)
        {
            FB.Init(
                delegate
                {
                    Debug.Log("START LOAD: finish Social FB init");
                    isInit = true;

                    FacebookEventManager.ActivateApp();

                    if (callback != null)
                        callback.Invoke();
                });
        }
        else
        {
            if (callback != null)
                callback.Invoke();
        }
    }

    protected override void LogIn(Action successCallback = null, Action failCallback = null)
    {
        // Success is judged by FB.IsLoggedIn rather than by the result's error. ChangeProfile
        // saves the platform and id before successCallback, so OnLoginSuccess reads the new
        // values.
        FacebookDelegate<ILoginResult> onLoginWithReadDone = delegate(ILoginResult loginResult)
        {
            if (FB.IsLoggedIn)
            {
                Debug.LogWarning("LOGIN done: " + AccessToken.CurrentAccessToken.UserId);
                ChangeProfile();

                if (successCallback != null)
                    successCallback.Invoke();
            }
            else
            {
                Debug.LogWarning("Second login fail " + AccessToken.CurrentAccessToken);

                if (failCallback != null)
                    failCallback.Invoke();
            }
        };

        // Login waits for UserData.IsOnVirality to call back. If the SDK is not ready, doInit
        // marks it initialized and re-enters LogIn, which then takes the ready branch.
        UserData.IsOnVirality(delegate
        {
            InitDelegate doInit = delegate
            {
                isInit = true;
                LogIn(successCallback, failCallback);
            };

            if (isInit)
            {
                // An existing session is logged out first, so the read-permission login starts
                // from a logged-out state.
                if (FB.IsLoggedIn)
                    FB.LogOut();

                FB.LogInWithReadPermissions(READ_PERMISSIONS, onLoginWithReadDone);
            }
            else
            {
                FB.Init(doInit);
            }
        }, null);
    }

    public override string GetName()
    {
        return name;
    }

    /// <summary>
    /// Falls back to the saved id when no Facebook session exists.
    /// </summary>
    public override string GetUserId()
    {
        if (FB.IsLoggedIn)
        {
            return AccessToken.CurrentAccessToken.UserId;
        }

        return SettingsManager.GetId();
    }

    public override void ChangeProfile()
    {
        SettingsManager.SetPlatform(GetName());
        SettingsManager.SetId(GetUserId());
    }

    /// <summary>
    /// Without a session, a login is tried first. A login error loads the local save and ends the
    /// chain with an empty friends list.
    /// </summary>
    public override void GetMe()
    {
        if (!FB.IsLoggedIn)
        {
            FB.LogInWithReadPermissions(READ_PERMISSIONS, res =>
            {
                if (res.Error != null)
                {
                    Debug.Log("LOGIN getMeDone error");

                    UserData.instance.LoadFromSave();
                    OnGetAppFriendsDone(new List<JToken>());
                }
                else
                {
                    FB.API("/me?fields=id,first_name,last_name,birthday,picture.height(50).width(50),gender,location",
                        HttpMethod.GET,
                        FacebookGetMeCallback);
                }
            });
        }
        else
        {
            FB.API("/me?fields=id,first_name,last_name,birthday,picture.height(50).width(50),gender,location", HttpMethod.GET,
                FacebookGetMeCallback);
        }
    }

    private void FacebookGetMeCallback(IGraphResult result)
    {
        // On a Graph error the chain still ends through OnGetAppFriendsDone with no friends, so
        // the server sync runs.
        if (result.Error != null)
        {
            Debug.Log("LOGIN getMeDone token==null");

            UserData.instance.LoadFromSave();
            OnGetAppFriendsDone(new List<JToken>());
            return;
        }

        Debug.Log("LOGIN getMeDone token!=null");

        JToken me = JToken.Parse(result.RawResult);

        Debug.Log("GET ME DONE SOCIAL ID = " + (string) me["id"]);
        // socialID, names and sex come straight from the /me reply; for a missing field the string
        // cast gives null.
        UserData.instance.socialID = (string) me["id"];
        UserData.instance.firstName = (string) me["first_name"];

        var country = string.Empty;
        var city = string.Empty;
        if (me["location"] != null)
        {
            var locationStr = (string) me["location"]["name"];
            var splitLocation = locationStr.Split(',');

            country = splitLocation[0].Trim();

            if (splitLocation.Length > 1)
                city = splitLocation[1].Trim();
        }

        UserData.instance.lastName = (string) me["last_name"];
        // Any cast failure is ignored so that the rest of the profile still loads.
        try
        {
            UserData.instance.bdate = (string) me["birthday"];
        }
        catch
        {
        }

        UserData.instance.sex = (string) me["gender"];

        UserData.instance.avatar = (string) me["picture"]["data"]["url"];

        try
        {
            // Expects month/day/year: "04/15/1990" gives three parts and becomes 15 April 1990
            // UTC. Age is the elapsed seconds divided by 31,536,000 (365 days), truncated, so an
            // elapsed 30 years and a few days gives 30. A null bdate or unparsable numbers set age
            // to 0; another part count leaves age unchanged.
            string[] bdateB = UserData.instance.bdate.Split('/');

            if (bdateB.Length == 3)
            {
                Debug.LogWarning("try calculate AGE");
                DateTime tmp = new DateTime(Convert.ToInt32(bdateB[2]), Convert.ToInt32(bdateB[0]),
                    Convert.ToInt32(bdateB[1]), 0, 0, 0, DateTimeKind.Utc);
                UserData.instance.age = (int) ((DateTime.UtcNow - tmp).TotalSeconds / 31536000);
                Debug.Log("age: " + UserData.instance.age);
            }
            else
                Debug.Log("buf.Length: " + bdateB.Length);
        }
        catch
        {
            UserData.instance.age = 0;
        }

        // Continues the sign-in chain; because GetFriends passes a null callback, the reply lands
        // in OnGetAppFriendsDone.
        TryGetFriends();
    }

    public override void GetFriends()
    {
        // Passing null clears _getFriendsCallback, so FacebookGetAppFriendsCallback forwards to
        // OnGetAppFriendsDone and the sync continues.
        GetFriends(null);
    }

    public override void GetFriends(Action<List<JToken>> callback)
    {
        // The callback is kept in a field because FacebookGetAppFriendsCallback handles the Graph
        // reply. Initialization and login run first when needed, and a login error yields an empty
        // list.
        _getFriendsCallback = callback;

        Action doInit = delegate
        {
            if (!FB.IsLoggedIn)
            {
                FB.LogInWithReadPermissions(READ_PERMISSIONS, delegate(ILoginResult res)
                {
                    if (res.Error != null)
                    {
                        Debug.Log("GetFriends getMeDone error");

                        List<JToken> friendsData = new List<JToken>();
                        if (_getFriendsCallback != null)
                            _getFriendsCallback.Invoke(friendsData);
                        else
                            OnGetAppFriendsDone(friendsData);
                    }
                    else
                    {
                        FB.API("/me/friends?fields=id,first_name,last_name,picture.height(50).width(50),gender,installed,devices",
                            HttpMethod.GET,
                            FacebookGetAppFriendsCallback);
                    }
                });
                return;
            }
            FB.API("/me/friends?fields=id,first_name,last_name,picture.height(50).width(50),gender,installed,devices",
                HttpMethod.GET,
                FacebookGetAppFriendsCallback);
        };

        if (!isInit)
        {
            Init(doInit);
        }
        else
        {
            doInit.Invoke();
        }
    }

    /// <summary>
    /// Copies each element of the reply's data array into a list; a reply without data gives an
    /// empty list.
    /// </summary>
    private void FacebookGetAppFriendsCallback(IGraphResult result)
    {
        Debug.Log(result.RawResult);
        JToken jsonData = JToken.Parse(result.RawResult);
        List<JToken> appFriendsData = new List<JToken>();

        JToken data = jsonData["data"];
        if (data != null)
        {
            foreach (JToken res in jsonData["data"])
            {
                appFriendsData.Add(res);
            }
        }
        Debug.Log("APP FRIENDS COUNT = " + appFriendsData.Count);

        if (_getFriendsCallback != null)
            _getFriendsCallback.Invoke(appFriendsData);
        else
            OnGetAppFriendsDone(appFriendsData);
    }

    /// <summary>
    /// Same init and login sequence as GetFriends, but for invitable friends. getFriends is invoked
    /// without a null check on both the error and the reply path, so callers pass a delegate.
    /// </summary>
    public override void GetFriendsInvite(Action<List<JToken>> getFriends)
    {
        _inviteFriends = getFriends;

        Action doInit = delegate
        {
            if (!FB.IsLoggedIn)
            {
                FB.LogInWithReadPermissions(READ_PERMISSIONS, delegate(ILoginResult res)
                {
                    if (res.Error != null)
                    {
                        List<JToken> friendsData = new List<JToken>();
                        Debug.Log("null friends data");
                        _inviteFriends.Invoke(friendsData);
                    }
                    else
                    {
                        FB.API("/me/invitable_friends?fields=id,first_name,last_name,picture.height(50).width(50)",
                            HttpMethod.GET,
                            FacebookGetInviteFriendsCallback);
                    }
                });
                return;
            }
            FB.API("/me/invitable_friends?fields=id,first_name,last_name,picture.height(50).width(50)",
                HttpMethod.GET,
                FacebookGetInviteFriendsCallback);
        };

        if (!isInit)
        {
            Init(doInit);
        }
        else
        {
            doInit.Invoke();
        }
    }

    private void FacebookGetInviteFriendsCallback(IGraphResult result)
    {
        JToken jsonData = JToken.Parse(result.RawResult);
        List<JToken> appFriendsData = new List<JToken>();
        JToken data = jsonData["data"];
        if (data != null)
        {
            foreach (JToken res in jsonData["data"])
            {
                appFriendsData.Add(res);
            }
        }
        else
        {
            Debug.Log("null friends data");
        }
        Debug.Log("APP FRIENDS COUNT = " + appFriendsData.Count);

        _inviteFriends.Invoke(appFriendsData);
    }

    /// <summary>
    /// Sends an app request to at most 50 recipients. The reply produces one Cancel entry if its
    /// JSON text contains "cancel" and one Fail entry on an SDK error. Otherwise it produces one
    /// Success entry per recipient in "to", after GetInfo fetches each name. callBack receives the
    /// shared _socialResponse list.
    /// </summary>
    public override void Notification(string message, string[] friendsId, string notificationLabel, Action<List<SocialResponse>> callBack)
    {
        FB.AppRequest(
            message,
            friendsId,
            maxRecipients: 50,
            callback: (IAppRequestResult result) =>
            {
                _socialResponse.Clear();

                Debug.Log(string.Format("Callback result: {0}", result.RawResult));
                if (result.Error == null)
                {
                    JToken resultToken = JToken.Parse(result.RawResult);

                    if (!resultToken.ToString().Contains("cancel"))
                    {
                        // "to" is read as comma-separated ids; for example, "111,222" gives two
                        // ids that are looked up in order.
                        string[] recipientIds = resultToken["to"].ToString().Split(',');

                        GetInfo(recipientIds, delegate 
                        {
                            callBack.Invoke(_socialResponse);
                        });
                    }
                    else
                    {
                        SocialResponse response = new SocialResponse();
                        response.friendId = string.Empty;
                        response.state = SocialResponseState.Cancel;

                        _socialResponse.Add(response);

                        callBack.Invoke(_socialResponse);
                    }
                }
                else
                {
                    Debug.Log(result.Error);
                    SocialResponse response = new SocialResponse();
                    response.friendId = string.Empty;
                    response.state = SocialResponseState.Fail;

                    _socialResponse.Add(response);

                    callBack.Invoke(_socialResponse);
                }
            }
        );
    }

    public override void Invite(string message, string[] friendsId, string notificationLabel, Action<List<SocialResponse>> callBack)
    {
        Debug.Log("Platform Facebook Invite");

        // Facebook invites use the same app-request flow as notifications.
        Notification(message, friendsId, notificationLabel, callBack);
    }

    /// <summary>
    /// Looks up one id per call and recurses from its reply, so the requests run one after another.
    /// For two ids, index 0 runs, then index 1, then callBack after the second reply. Each entry's
    /// friendId holds the "first last" name rather than the id.
    /// </summary>
    private void GetInfo(string[] array, Action callBack, int i = 0)
    {
        FB.API("/" + array[i] + "?fields=id,first_name,last_name", HttpMethod.GET, delegate (IGraphResult resultInfo) 
        {
            JToken gifteeInfo = JToken.Parse(resultInfo.RawResult);

            SocialResponse response = new SocialResponse();
            response.friendId = string.Format("{0} {1}",
                gifteeInfo["first_name"].ToString(),
                gifteeInfo["last_name"].ToString());
            response.state = SocialResponseState.Success;

            _socialResponse.Add(response);

            i++;

            if (i < array.Length)
                GetInfo(array, callBack, i);
            else
                callBack.Invoke();
        });
    }

    public override FriendData GetFriendData(JToken data)
    {
        return new FriendData(data);
    }

    public override void WallPost(string[] param, Action callback)
    {
        // param holds, in order, the object key, the Graph path, then the title, image,
        // description and url for the Open Graph object, so it needs at least six entries.
        JObject jObj = CreateFBJObject(param[2], param[3], param[4], param[5]);

        WallPost(param[0], param[1], jObj.ToString(), callback);
	}

    private JObject CreateFBJObject(string title, string image, string desc, string url)
    {
        return new JObject
        {
            {"og:title", title},
            {"og:image", image},
            {"og:description", desc},
            {"og:url", url}
        };
    }

    /// <summary>
    /// Posts to the given Graph path with the object JSON under the nameObj key. Explicit sharing
    /// is on unless the key is "friend", and privacy is set to everyone. callback runs whatever the
    /// result is.
    /// </summary>
    private void WallPost(string nameObj, string query, string data, Action callback)
    {
        Dictionary<string, string> wParams = new Dictionary<string, string>();
        string explicitlyShared = nameObj == "friend" ? "false" : "true";
        wParams["fb:explicitly_shared"] = explicitlyShared;
        wParams[nameObj] = data;
        JObject jObj = new JObject
        {
            {"value", "EVERYONE"}
        };
        wParams["privacy"] = jObj.ToString();

        Debug.Log("#@data: " + data);
        Debug.Log("#@query: " + query);

        FB.API(query, HttpMethod.POST,
            delegate (IGraphResult result)
            {
                Debug.Log("#@result: " + result.RawResult);
                if (callback != null)
                    callback.Invoke();
            }, wParams);
    }

    public override void IsMemberGroup(string groupId, string userId, Action<bool> callback)
    {
        Debug.Log("IsMemberGroup");

        // The group id and callback are kept in fields for FacebookIsMemberGroupCallback; a login
        // error reports false.
        _groupIsMemberCallback = callback;
        _groupId = groupId;

        Action doInit = delegate
        {
            if (!FB.IsLoggedIn)
            {
                FB.LogInWithReadPermissions(READ_PERMISSIONS, delegate(ILoginResult res)
                {
                    if (res.Error != null)
                    {
                        Debug.Log("IsMemberGroup error");
                        _groupIsMemberCallback.Invoke(false);
                    }
                    else
                    {
                        FB.API("/me/likes?fields=id",
                            HttpMethod.GET,
                            FacebookIsMemberGroupCallback);
                    }
                });
                return;
            }
            FB.API("/me/likes?fields=id",
                HttpMethod.GET,
                FacebookIsMemberGroupCallback);
        };

        if (!isInit)
        {
            Init(doInit);
        }
        else
        {
            doInit.Invoke();
        }
    }

    /// <summary>
    /// Reports false on a Graph error. Otherwise it reports true when some entry in the user's
    /// likes data has an id equal to the stored group id.
    /// </summary>
    private void FacebookIsMemberGroupCallback(IGraphResult result)
    {
        Debug.Log("result: " + result.RawResult);

        if (result.Error != null)
        {
            _groupIsMemberCallback.Invoke(false);
            return;
        }

        JToken jsonData = JToken.Parse(result.RawResult);
        JArray dataArr = JArray.Parse(jsonData["data"].ToString());

        var groupData = dataArr.ToList().Find(t => t["id"].ToString() == _groupId);

        Debug.Log("id: " + groupData);
        _groupIsMemberCallback.Invoke(groupData != null);
    }

    public override void JoinGroup(string groupId, Action<bool> callback)
    {
    }
}
