/*
 * Invites one friend from the server's retention filter back to the game through a Facebook app
 * request. Start shows the loading overlay and calls LoadFriend, which takes the first id from the
 * filter and reads the friend's name and picture from the Graph API. It fills the labels and
 * avatars, and only then opens the window. When the filter is empty, the request fails or the
 * reply has no name, the loading is hidden and the window closes without opening. A successful
 * send grants the reward, stores the request time and count in UserData and closes the window.
 */
using UnityEngine;
using Facebook.Unity;
using Newtonsoft.Json.Linq;

public class ReturnFriendWindowController : WindowController 
{
  [SerializeField] private GameObject closeBtn;
  [SerializeField] private GameObject sendBtn;
  [SerializeField] private UILabel text;
  [SerializeField] private DownloadTexture friendAvatar;
  [SerializeField] private DownloadTexture myAvatar; 
  [SerializeField] private UISprite friendReward; 
  [SerializeField] private UILabel myRewardCount; 
  
  /// <summary>
  /// Set in LoadFriend from the filter's first entry; OnSendClick uses it as the only recipient and
  /// to look up the friend's sex.
  /// </summary>
  private string friendId;

  protected override void Start()
  {
    WindowsManager.instance.ShowLoading();

    base.Start();

    UIEventListener.Get(closeBtn).onPress += OnCloseClick;
    UIEventListener.Get(sendBtn).onPress += OnSendClick;

    LoadFriend();
  }

  void OnCloseClick(GameObject btn, bool isPressed)
  {
    if (isPressed)
    {
      Close(false, true);
    }
  }

  void OnSendClick(GameObject btn, bool isPressed)
  {
    if (isPressed)
    {
      ViralityLibItem viralityLibItem = ViralityLibrary.instance.GetByType(19);
      // The wall message of virality entry 19 has its {friend.sex:sex} macro filled with the
      // friend's PlatformSex.
      string message = LocaleManager.instance.ReplaceMacrosItem(viralityLibItem.wallMessage, new string[] { "{friend.sex:sex}", FriendsManager.GetBySocialId(friendId).PlatformSex });

      FB.AppRequest(
        message, new string[] { friendId },
        null, null, null, string.Empty, string.Empty,
        (result) => {
          // Log result
          JToken response = JToken.Parse(result.RawResult);

          // A reply with a request key counts as sent; without one nothing is given and the window
          // stays open.
          if (response["request"] != null) {
            // Give turn
            UserData.instance.money.AddCount(CurrencyLibrary.instance.GetItem(Currency.Money).name, Controls.instance.window_return_friend_reward_count);

            // Clear filter
            UserData.instance.secondaryPanel_lastRequest = PFExtensions.PFExtension.TimestampToDateTime(ServerTimestampHandler.Timestamp);
            // The request time and count are saved together before SetFilter is sent with this
            // friend's id.
            UserData.instance.secondaryPanel_requestCount++;
            UserData.instance.Save(false);
            TALTETRA.RequestVirality.SetFilter(TALTETRA.FilterType.RETANTION, friendId, null);

            // Close without opening next window - it creates core bug when friend exists in finalclock window
            Close(false, true);
          }
        }
      );
    }
  }

  private void LoadFriend()
  {
    TALTETRA.RequestVirality.GetFilter(TALTETRA.FilterType.RETANTION, 1, (status, responseText) => { 
      JArray friendsArray = (JArray)JToken.Parse(responseText)["response"]["data"];

      // Both a success status and at least one entry are needed; only the first friend id is used.
      if (status == TALTETRA.Request.ResponseStatus.SUCCESS && friendsArray.Count > 0)
      {
        this.friendId = friendsArray[0].ToString();

        // Asks the Graph API for the friend's id, name and picture; the picture URL is then read
        // from picture.data.url.
        FB.API("/" + this.friendId + "?fields=id,name,picture", HttpMethod.GET, (IGraphResult result) => {
          JToken response = JToken.Parse(result.RawResult);

          // With no name in the reply (an error) the window closes as with an empty filter.
          if (response["name"] != null)
          {
            Debug.Log(response["name"]);
            Debug.Log(response["picture"]["data"]["url"]);

            string label = LocaleManager.instance.GetItem("window-return-friend-text");
            label = label.Replace("{name}", response["name"].ToString());

            text.text = label;

            friendAvatar.url = response["picture"]["data"]["url"].ToString();
            friendAvatar.enabled = true;

            myAvatar.url = UserData.instance.avatar;
            myAvatar.enabled = true;

            ViralityLibItem viralityLibItem = ViralityLibrary.instance.GetByType(19);
            friendReward.spriteName = viralityLibItem.drops.GetIcon();

            // Shown as, for example, 3x for a reward count of 3, the same count OnSendClick adds
            // to money.
            myRewardCount.text = Controls.instance.window_return_friend_reward_count + "x";

            // Listed first, so hiding the loading leaves input on the window's layer.
            Open(true);

            WindowsManager.instance.HideLoading();
          }
          else
          {
            WindowsManager.instance.HideLoading();

            Close(false, true);
          }
        });
      }
      // Gifts missed, lets close window without error
      else
      {
        WindowsManager.instance.HideLoading();

        Close(false, true);
      }
    });
  }
}
