/*
 * Load looks up the boost and shows the friend from LevelScene.levelData.friendForAskBoost, or
 * hides the ask button and avatar when there is none. Pressing ask shows the loading overlay and
 * sends a Facebook app request with the "come-play" text to that friend's social id. On a sent
 * request, the level is marked as asked, one boost is added to UserData, and the data is saved
 * before the window closes.
 */
using System;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Facebook.Unity;

/// <summary>
/// Asks the level's friend for a boost (LevelSceneFriendForBoostLoader picks the friend into
/// LevelScene.levelData.friendForAskBoost). A sent request gives the player one of the boost; a
/// boost is asked once a level.
/// </summary>
public class AskBoostWindowController : WindowController
{
    [SerializeField]
    private UISprite boostIcon;

    [SerializeField]
    private UILabel boostName;

    [SerializeField]
    private UILabel friendName;

    [SerializeField]
    private DownloadTexTop friendAvatar;

    [SerializeField]
    private GameObject askBtn;

    [SerializeField]
    private GameObject closeBtn;

    private BoostLibItem boostLib;

    protected override void Start()
    {
        base.Start();
        // The close button acts as soon as it is pressed down, because OnCloseClick ignores the
        // release.
        UIEventListener.Get(closeBtn).onPress += OnCloseClick;
        UIEventListener.Get(askBtn).onClick += OnAskClick;
        Main.instance.onEscapeClick += OnEscapeClick;
    }

    public void Load(int boostID)
    {
        boostLib = BoostLibrary.instance.GetItem(boostID);
        boostIcon.spriteName = boostLib.GetSpriteName();
        boostName.text = LocaleManager.instance.GetItem(boostLib.title);

        BaseFriendData friend = LevelScene.levelData.friendForAskBoost;
        // Without a friend there is nobody to ask.
        askBtn.SetActive(friend != null);
        if (friend != null)
        {
            friendName.text = friend.FirstName + " " + friend.LastName;
            friendName.CheckFriendsNameHasNotSupportedSymbols();
            friendAvatar.url = friend.AvatarUrl;
            // Turning the avatar off and then on makes its object go through activation again
            // after its url has changed.
            friendAvatar.gameObject.SetActive(false);
            friendAvatar.gameObject.SetActive(true);
        }
        else
        {
            friendAvatar.gameObject.SetActive(false);
        }

        Open(true);
    }

    private void OnCloseClick(GameObject btn, bool isPressed)
    {
        if (isPressed)
        {
            Close(false, true);
        }
    }

    private void OnEscapeClick()
    {
        Close(false, true);
    }

    private void OnAskClick(GameObject btn)
    {
        // The friend is read again here; the ask button is only active when Load found a friend.
        BaseFriendData friend = LevelScene.levelData.friendForAskBoost;
        string text = LocaleManager.instance.GetItem("come-play");

        WindowsManager.instance.ShowLoading();

        FB.AppRequest(text, new string[] { friend.SocialId }, null, null, null, string.Empty, string.Empty, delegate (IAppRequestResult result)
        {
            // The overlay is hidden before the result is checked, so it also goes away when the
            // request is cancelled or fails.
            WindowsManager.instance.HideLoading();

            // Only an answer with a "request" field is a sent request.
            JToken data = JToken.Parse(result.RawResult);
            if (data["request"] == null)
            {
                return;
            }

            LevelScene.levelData.boostAsked = true;

            // When the player has none of this boost, TryGetValue leaves count at 0, so the entry
            // becomes 1; a count of 2 becomes 3.
            int count;
            UserData.instance.boosts.TryGetValue(boostLib.id, out count);
            UserData.instance.boosts[boostLib.id] = count + 1;
            UserData.instance.onBoostCountChange();
            UserData.instance.Save();

            // The window closes only after a sent request; an answer without "request" leaves it
            // open.
            Close(false, true);
        });
    }

    protected override void OnDestroy()
    {
        Main.instance.onEscapeClick -= OnEscapeClick;
        base.OnDestroy();
    }
}
