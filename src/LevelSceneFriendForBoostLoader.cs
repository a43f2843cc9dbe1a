/*
 * Loads a random invitable Facebook friend for the boost request and stores that friend on the
 * current level's data. Inside UserData.IsOnVirality, Load queries invitable friends only when
 * settings are synchronized, internet is available and no boost has been asked yet. OnFilterGet
 * parses the reply, fills LevelScene.levelData.friendForAskBoost and signals a boost-count change.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook;
using Newtonsoft.Json.Linq;

public class LevelSceneFriendForBoostLoader
{
    private static LevelSceneFriendForBoostLoader _instance;

    public static LevelSceneFriendForBoostLoader instance
    {
        get
        {
            if (_instance == null)
            {
                // The constructor assigns _instance itself, so the new object need not be stored
                // here.
                new LevelSceneFriendForBoostLoader();
            }
            return _instance;
        }
    }

    public LevelSceneFriendForBoostLoader()
    {
        if (_instance != null)
        {
            // The extra object is still constructed; only _instance keeps pointing at the first
            // one.
            Debug.LogWarning("You're trying to create another instance of LevelSceneFriendForBoostLoader. It is not allowed.");
            return;
        }
        _instance = this;
    }

    public void Load()
    {
        UserData.IsOnVirality(() =>
        {
            if (SettingsManager.IsSynchronized() && InternetHelper.Available() && !LevelScene.levelData.boostAsked)
            {
                FB.API("/me/invitable_friends?fields=id,first_name,last_name,picture.height(50).width(50)", HttpMethod.GET, OnFilterGet);
            }
        });
    }

    void OnFilterGet(FBResult result)
    {
        if (result == null || result.Error != null || result.Text == string.Empty)
            return;

        var list = JToken.Parse(result.Text);

        var ids = new List<string>();
        var urls = new List<string>();
        var names = new List<string>();
        var lastNames = new List<string>();

        foreach (var el in list["data"])
        {
            ids.Add(el["id"].ToString());
            urls.Add(el["picture"]["data"]["url"].ToString());
            names.Add(el["first_name"].ToString());
            lastNames.Add(el["last_name"].ToString());
        }

        if (ids.Count != 0)
        {
            // The int overload of Random.Range excludes the upper bound, so the index always falls
            // inside the lists.
            var index = Random.Range(0, ids.Count);
            LevelScene.levelData.friendForAskBoost = new BaseFriendData();
            LevelScene.levelData.friendForAskBoost.soicalID = ids[index];
            LevelScene.levelData.friendForAskBoost.avatarUrl = urls[index];
            LevelScene.levelData.friendForAskBoost.firstName = names[index];
            LevelScene.levelData.friendForAskBoost.lastName = lastNames[index];
        }

        // This fires whenever a readable reply arrives, even when the list is empty and no friend
        // was stored; error and empty replies return before it.
        UserData.instance.onBoostCountChange();
    }
}
