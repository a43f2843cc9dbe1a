/*
 * Fills friend list rows in a Unity UI canvas list. In Awake, the base class hooks its abstract
 * Load into the row's InfiniteItemNew loadProcess event. It also offers helpers for the avatar,
 * name, social id and button state, and sendedSocialId remembers ids this row has already asked.
 * The in-game friends row fills its labels from a FriendData and handles the ask-life button. That
 * button checks the network, logs the transaction, sends an ask-life request and a platform
 * notification, then disables itself for the friends in the response.
 */
#pragma warning disable CS0168 // Variable is declared but never used
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed. Consider applying the 'await' operator to the result of the call.

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public abstract class TabFriendsItemBaseControllerCanvas : MonoBehaviour
{
    [SerializeField] private GameObject avatarIcon;
    [SerializeField] protected Text nameLabel;


    [SerializeField] protected string socialId;
    [SerializeField] protected bool InGame;
    [SerializeField] protected InfiniteItemNew itemBehavior;

    protected List<string> sendedSocialId = new List<string>();

    private void Awake()
    {
        // The avatar stays hidden until SetAvatar supplies a URL.
        avatarIcon.gameObject.SetActive(false);
        itemBehavior = GetComponent<InfiniteItemNew>();
        itemBehavior.loadProcess += Load;
    }

    protected abstract void Load(object data);

    protected void SetAvatar(string avatarUrl)
    {
        // The icon is hidden while the url is changed and shown again, even when no downloader is
        // attached.
        avatarIcon.gameObject.SetActive(false);
        DownLoadTextureTopImage downloader = avatarIcon.GetComponent<DownLoadTextureTopImage>();
        if (downloader != null)
            downloader.url = avatarUrl;
        avatarIcon.gameObject.SetActive(true);
    }

    protected void SetName(string nameFriend)
    {
        nameLabel.text = nameFriend;
        // A LabelTranslator, if present, is told to change its font after the text is set.
        var labelTranslator = nameLabel.gameObject.GetComponent<LabelTranslator>();
        if (labelTranslator != null)
        {
            labelTranslator.FontChange();
        }
    }

    protected void SetSocialId(string uid)
    {
        socialId = uid;
    }

    /// <summary>
    /// Hides the button unless CheckFreebieRegisterDate passes; otherwise it is enabled only for an
    /// id not already in sendedSocialId.
    /// </summary>
    protected void LoadButton(GameObject btn)
    {
        if (UserDataManager.CheckFreebieRegisterDate())
        {
            SetButtonEnable(btn, !sendedSocialId.Contains(socialId));
        }
        else
        {
            btn.SetActive(false);
        }
    }

    protected void SetButtonEnable(GameObject btn, bool value)
    {
        // A null object, or one without a Button, is ignored.
        if (btn == null)
            return;
        var button = btn.GetComponent<Button>();
        if (button != null)
            button.interactable = value;
    }

}

public class TabFriendsItemInGameFriendsControllerCanvas : TabFriendsItemBaseControllerCanvas
{
    [SerializeField] protected Text levelLabel;
    [SerializeField] protected Text starLabel;

    [SerializeField] Text btnLabel;
    [SerializeField] GameObject askLifeBtn;

    protected override void Load(object data)
    {
        string askText = LocaleManager.instance.GetItem("friends_tab_ask_btn");
        // The localized text is used only when found, so "Undefined" or an empty result keeps the
        // label's current text.
        if (askText != "Undefined" && askText.Length > 0)
        {
            btnLabel.text = askText;
        }

        SetAllData(data);
        LoadButton(askLifeBtn);
    }

    private void SetAllData(object data)
    {
        // data is expected to be a FriendData, and the shown name is the first and last name
        // joined by a space.
        FriendData friend = data as FriendData;

        SetAvatar(friend.AvatarUrl);
        SetName(friend.FirstName + " " + friend.LastName);
        SetSocialId(friend.SocialId);
        SetLevel(friend.Level);
        SetTotalStars(friend.SumStars);
    }

    private void SetLevel(int level)
    {
        levelLabel.text = level.ToString();
    }


    private void SetTotalStars(int totalStars)
    {
        starLabel.text = totalStars.ToString();
    }

    public void OnAskLifeClick()
    {
        WindowsManager.instance.ShowLoading();

        // When offline, it hides loading, shows an alert, and stops before any logging or request.
        if (!Garmerel.Native.Crossplatform.DeviceInfo.IsNetworkAvailable())
        {
            WindowsManager.instance.HideLoading();
            WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-alert-title"),
                LocaleManager.instance.GetItem("internet-alert"), null);
            return;
        }

        // Virality type 3 supplies the transaction id and the wall message. Its "{friend.name}"
        // macro becomes the friend's first name, or nothing when the friend is unknown.
        var item = ViralityLibrary.instance.GetByType(3);

        LogTable.AddTransactionPlatformAction(item.id, true, UserData.instance.socialID, socialId, "ask");

        TALTETRA.RequestVirality.AskLife(socialId, null);

        BaseFriendData friend = FriendsManager.GetBySocialId(socialId);
        string firstName = friend == null ? "" : friend.FirstName;

        string message = LocaleManager.instance.ReplaceMacrosItem(item.wallMessage, new[] { "{friend.name}", firstName });

        // The notification is sent only through the IsOnVirality callback, and loading stays
        // visible until OnNotificationDone hides it.
        UserData.IsOnVirality(() =>
        {
            PlatformCurrent.Notification(message, new[] { socialId }, "ask_life", OnNotificationDone);
        });
    }

    private void OnNotificationDone(List<SocialResponse> response)
    {
        WindowsManager.instance.HideLoading();
        // Each response entry is handled. Success disables the button and adds the friend to
        // sendedSocialId and AddFriendsRequestLife. Failure shows an error naming the friend, but
        // still adds the row's id and disables the button.
        foreach (var item in response)
        {
            if (item.state == SocialResponseState.Success)
            {
                SetButtonEnable(askLifeBtn, false);
                sendedSocialId.Add(item.friendId);
                UserData.instance.AddFriendsRequestLife(item.friendId);
            }
            else if (item.state == SocialResponseState.Fail)
            {
                string text = LocaleManager.instance.GetItem("friend-disabled-notifications-description")
                    .Replace("{friend_name}", FriendsManager.GetBySocialId(socialId)?.FirstName);
                WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("error"), text, null);
                UserData.instance.AddFriendsRequestLife(socialId);
                SetButtonEnable(askLifeBtn, false);
                sendedSocialId.Add(socialId);
            }
        }
    }
}
