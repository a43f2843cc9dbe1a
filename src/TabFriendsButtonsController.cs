/*
 * Drives the friend window's action buttons. It labels and wires the check-all, send and invite
 * buttons on both the landscape and portrait layouts, then turns clicks into Facebook app
 * requests. Send takes its IDs from the window controller's shared friend collections, which the
 * list items fill as they are ticked. It sends them in batches of 50, and OnSendCallback chains
 * each next batch off the previous reply. While a request is open, SetInteractionEnable blocks the
 * send and invite buttons and shows the loading overlay; each success path records the friends and
 * closes the window.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;


public class TabFriendsButtonsController : MonoBehaviour
{
    /// <summary>
    /// Owns the two orientation views and the shared ID collections that every handler here reads.
    /// </summary>
    [SerializeField] private TabFriendsWindowController windowController;
    [SerializeField] private GameObject closeBtn;
    /// <summary>
    /// Full ordered list of IDs being sent; OnSendCallback slices each next batch from it and, at
    /// the end, walks it to record each friend.
    /// </summary>
    private List<string> tempSendIds = new List<string>();
    /// <summary>
    /// IDs passed to the give or ask life report once the requests start.
    /// </summary>
    private List<string> friendsForRequest = new List<string>();
    /// <summary>
    /// Number of full 50-ID batches still to send after the current one; OnSendCallback drops it to
    /// -1 after sending the tail batch.
    /// </summary>
    private int remainReqCount;
    /// <summary>
    /// Size of the final partial batch, or 0 when the count is a multiple of 50.
    /// </summary>
    private int remainCount;
    /// <summary>
    /// Starts true, matching the items, which mark themselves checked in their own Awake; each
    /// check-all click flips it.
    /// </summary>
    public bool isAllCheck = true;

    public delegate void OnCheckAllStateChange(bool state);
    /// <summary>
    /// List items subscribe here so they tick or untick together when check-all changes.
    /// </summary>
    public OnCheckAllStateChange onCheckAllStateChange;

    private void Start()
    {
        // The send title reads as a give or an ask according to the window's mode.
        if (windowController.IsGive)
        {
            windowController.LandscapeView.SendBtnTitle.text = LocaleManager.instance.GetItem("allfriend-send");
            windowController.PortraitView.SendBtnTitle.text = LocaleManager.instance.GetItem("allfriend-send");
        }
        else
        {
            windowController.LandscapeView.SendBtnTitle.text = LocaleManager.instance.GetItem("window-additional-moves-ask");
            windowController.PortraitView.SendBtnTitle.text = LocaleManager.instance.GetItem("window-additional-moves-ask");
        }
        // Both layouts share the same handlers, so a click behaves the same in either orientation;
        // OnDestroy removes each of these subscriptions.
        UIEventListener.Get(closeBtn).onClick += OnCloseClick;
        UIEventListener.Get(windowController.LandscapeView.CheckAllBtn).onClick += OnCheckAllClick;
        UIEventListener.Get(windowController.LandscapeView.SendBtn).onClick += OnSendClick;
        UIEventListener.Get(windowController.LandscapeView.InviteBtn).onClick += OnInviteClick;
        UIEventListener.Get(windowController.PortraitView.CheckAllBtn).onClick += OnCheckAllClick;
        UIEventListener.Get(windowController.PortraitView.SendBtn).onClick += OnSendClick;
        UIEventListener.Get(windowController.PortraitView.InviteBtn).onClick += OnInviteClick;

        // When the freebie register date check fails, the action buttons and the send text are
        // hidden in both layouts, so no handler can be reached from those buttons.
        if (!UserDataManager.CheckFreebieRegisterDate())
        {
            windowController.LandscapeView.CheckAllBtn.SetActive(false);
            windowController.LandscapeView.SendBtn.SetActive(false);
            windowController.LandscapeView.InviteBtn.SetActive(false);
            windowController.PortraitView.CheckAllBtn.SetActive(false);
            windowController.PortraitView.SendBtn.SetActive(false);
            windowController.PortraitView.InviteBtn.SetActive(false);

            windowController.LandscapeView.SendText.SetActive(false);
            windowController.PortraitView.SendText.SetActive(false);

        }
    }

    private void OnDestroy()
    {
        UIEventListener.Get(closeBtn).onClick -= OnCloseClick;
        UIEventListener.Get(windowController.LandscapeView.CheckAllBtn).onClick -= OnCheckAllClick;
        UIEventListener.Get(windowController.LandscapeView.SendBtn).onClick -= OnSendClick;
        UIEventListener.Get(windowController.LandscapeView.InviteBtn).onClick -= OnInviteClick;
        UIEventListener.Get(windowController.PortraitView.CheckAllBtn).onClick -= OnCheckAllClick;
        UIEventListener.Get(windowController.PortraitView.SendBtn).onClick -= OnSendClick;
        UIEventListener.Get(windowController.PortraitView.InviteBtn).onClick -= OnInviteClick;
    }

    private void OnInviteClick(GameObject btn)
    {
        // Without a network an error is shown and nothing is sent.
        if (!Garmerel.Native.Crossplatform.DeviceInfo.IsNetworkAvailable())
        {
            WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("internet-alert"), null);
            return;
        }

        ViralityLibItem virLibItem = ViralityLibrary.instance.GetByType(ViralityType.APP_REQUEST_MAIN);

        // Copies the keys of the ticked friends into an array, since the request takes an array of
        // recipients.
        string[] friends = new string[windowController.AllFriendsIDs.Count];
        int fIndex = 0;
        foreach (string fbID in windowController.AllFriendsIDs.Keys)
        {
            friends[fIndex] = fbID;
            fIndex++;
        }

        if (friends.Length == 0)
        {
            WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("select-friends-alert-title"), LocaleManager.instance.GetItem("select-friends-alert-desc"), null);
            return;
        }

        // The request is only issued inside the callback handed to IsOnVirality.
        UserData.IsOnVirality(() =>
        {
            SetInteractionEnable(false);
            // The message template's {friend.name} placeholder is filled with the player's first
            // and last name.
            FB.AppRequest(virLibItem.wallMessage.Replace("{friend.name}", UserData.instance.firstName + " " + UserData.instance.lastName),
               friends, null, null, null, "", "",
               delegate (IAppRequestResult result)
               {
                   // An error, or a raw result containing "cancelled", only unlocks the buttons
                   // and leaves the window open for another try.
                   if ((!string.IsNullOrEmpty(result.Error)) ||
                       result.RawResult.Contains("cancelled"))
                   {
                       SetInteractionEnable(true);
                       return;
                   }
                   // Each recipient that FriendsManager knows is recorded by first and last name
                   // joined without a space; unknown IDs are skipped.
                   for (int i = 0; i < friends.Length; i++)
                   {
                       BaseFriendData friendData = FriendsManager.GetBySocialId(friends[i]);
                       if (friendData != null)
                       {
                           UserData.instance.AddFriendsRequestLife(friendData.FirstName + friendData.LastName);
                       }
                   }
                   SetInteractionEnable(true);
                   windowController.Close(false, true);
               });
        }, null);
    }

    private void OnSendClick(GameObject btn)
    {
        if (!Garmerel.Native.Crossplatform.DeviceInfo.IsNetworkAvailable())
        {
            WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("internet-alert"), null);
            return;
        }
    
        UserData.IsOnVirality(null, () => { });
        List<string> sfbIds = new List<string>();
        // On the non-app tab, entries whose value is true go into friendsForRequest and are
        // appended after the false ones, so the send order puts false-valued IDs first.
        if (windowController.openedTab == FriendDataType.NON_APP)
        {
            sfbIds = new List<string>();
            List<string> selected = new List<string>();
            var adds = windowController.AllFriendsIDs.Keys;
            foreach (string fbID in adds)
            {
                if ((bool)windowController.AllFriendsIDs[fbID])
                {
                    selected.Add(fbID);
                }
                else
                {
                    sfbIds.Add(fbID);
                }
            }

            friendsForRequest = new List<string>(selected);
            sfbIds.AddRange(selected);
            tempSendIds = sfbIds;
        }
        else
        {
            // On the in-game tab every ticked ID is both sent and reported.
            sfbIds = windowController.InGameFriendsIDs;
            tempSendIds = sfbIds;
            friendsForRequest = new List<string>(sfbIds);
        }

        // With nothing ticked, an alert asks the player to select friends and no request is made.
        if (sfbIds == null || sfbIds.Count == 0)
        {
            WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("select-friends-alert-title"), LocaleManager.instance.GetItem("select-friends-alert-desc"), null);
            return;
        }
        remainReqCount = 0;
        remainCount = 0;
        // More than 50 IDs are split into batches of 50; only the first goes out here and
        // OnSendCallback sends the rest, one per reply. For 120 IDs, remainReqCount is 2 and
        // remainCount is 20.
        if (sfbIds.Count > 50)
        {
            string[] requestIds = null;
            remainReqCount = sfbIds.Count / 50;
            if (sfbIds.Count > 50 && sfbIds.Count % 50 != 0)
            {
                remainCount = sfbIds.Count % 50;
            }
            requestIds = sfbIds.GetRange(0, 50).ToArray();
            // Counts this first batch as sent before its reply arrives, so 120 IDs leave
            // remainReqCount at 1.
            remainReqCount -= 1;
            Debug.Log(">>>>>>>>>>>>>>>>>>> 1");
            SetInteractionEnable(false);
            FB.AppRequest(LocaleManager.instance.GetItem(ViralityLibrary.instance.GetByType(ViralityType.WALL_POST).wall_text_array[0]),
                OGActionType.ASKFOR, "YOUR_FB_OBJECT_ID", requestIds, "",
                "", OnSendCallback);
        }
        else if (sfbIds.Count <= 50 && sfbIds.Count > 0)
        {
            // Up to 50 IDs fit in one request; OnSendCallback then finds no batches left and
            // finishes.
            Debug.Log(">>>>>>>>>>>>>>>>>>> 2");
            SetInteractionEnable(false);
            FB.AppRequest(LocaleManager.instance.GetItem(ViralityLibrary.instance.GetByType(ViralityType.WALL_POST).wall_text_array[0]),
                OGActionType.ASKFOR, "YOUR_FB_OBJECT_ID", sfbIds.ToArray(), "",
                "", OnSendCallback);
        }

        // The life report runs right after the first request is issued, without waiting for its
        // reply, and is skipped when no IDs were gathered for it.
        if (friendsForRequest.Count <= 0) return;
        // Give mode reports through GiveLife, otherwise through AskLife, with the IDs joined by
        // commas.
        if (windowController.IsGive)
        {
            TALTETRA.RequestVirality.GiveLife(string.Join(",", friendsForRequest.ToArray()), null);
        }
        else
        {
            TALTETRA.RequestVirality.AskLife(string.Join(",", friendsForRequest.ToArray()), null);
        }
    }

    /// <summary>
    /// Handles each batch's reply: it stops, sends the next slice of tempSendIds, or finishes the
    /// whole send.
    /// </summary>
    private void OnSendCallback(IAppRequestResult result)
    {
        // An error or a cancel stops the chain and unlocks the buttons; the remaining batches are
        // not sent and the window stays open.
        if ((!string.IsNullOrEmpty(result.Error)) ||
            result.RawResult.Contains("cancelled"))
        {
            SetInteractionEnable(true);
        }
        else
        {
            if (remainReqCount > 0)
            {
                // The offset counts the full batches already sent: for 120 IDs with remainReqCount
                // 1, (120 / 50 - 1) * 50 = 50, so IDs 50 to 99 go next.
                string[] listPart = tempSendIds.GetRange((tempSendIds.Count / 50 - remainReqCount) * 50, 50).ToArray();
                remainReqCount -= 1;
                SetInteractionEnable(false);
                FB.AppRequest(LocaleManager.instance.GetItem(ViralityLibrary.instance.GetByType(ViralityType.WALL_POST).wall_text_array[0]),
                OGActionType.ASKFOR, "YOUR_FB_OBJECT_ID", listPart, "",
                "", OnSendCallback);
            }
            else if (remainReqCount == 0 && remainCount > 0)
            {
                // With no full batches left the offset is Count / 50 * 50, the start of the tail:
                // for 120 IDs it takes 20 IDs from 100. Setting remainReqCount to -1 routes the
                // next reply to the finishing branch.
                string[] listPart = tempSendIds.GetRange((tempSendIds.Count / 50 - remainReqCount) * 50, remainCount).ToArray();
                remainReqCount -= 1;
                SetInteractionEnable(false);
                FB.AppRequest(LocaleManager.instance.GetItem(ViralityLibrary.instance.GetByType(ViralityType.WALL_POST).wall_text_array[0]),
                OGActionType.ASKFOR, "YOUR_FB_OBJECT_ID", listPart, "",
                "", OnSendCallback);
            }
            else
            {
                // All batches went through: each known friend in the full list is recorded, then
                // the buttons are unlocked and the window closes.
                for (int i = 0; i < tempSendIds.Count; i++)
                {
                    BaseFriendData friendData = FriendsManager.GetBySocialId(tempSendIds[i]);
                    if (friendData != null)
                    {
                        UserData.instance.AddFriendsRequestLife(friendData.FirstName + friendData.LastName);
                    }
                }
                SetInteractionEnable(true);
                windowController.Close(false, true);
            }
        }
    }

    private void OnCheckAllClick(GameObject btn)
    {
        // Flips the shared state, then pushes it to both tick sprites and to every subscribed
        // item.
        isAllCheck = !isAllCheck;
        ChangeTickAllState();
    }

    private void ChangeTickAllState()
    {
        if (isAllCheck)
        {
            windowController.LandscapeView.TickAllSprite.enabled = true;
            windowController.PortraitView.TickAllSprite.enabled = true;
            if (onCheckAllStateChange != null)
                onCheckAllStateChange(true);
        }
        else
        {
            windowController.LandscapeView.TickAllSprite.enabled = false;
            windowController.PortraitView.TickAllSprite.enabled = false;
            if (onCheckAllStateChange != null)
                onCheckAllStateChange(false);
        }
    }

    /// <summary>
    /// Items call this when they are unticked; it clears the check-all tick without firing
    /// onCheckAllStateChange, so the other items keep their ticks.
    /// </summary>
    public void ResetCheckState()
    {
        windowController.LandscapeView.TickAllSprite.enabled = false;
        windowController.PortraitView.TickAllSprite.enabled = false;
        isAllCheck = false;
    }

    private void OnCloseClick(GameObject btn)
    {
        windowController.AnimateForExit();
    }

    /// <summary>
    /// Disabling the colliders stops a second send or invite while a request dialog is open; the
    /// loading overlay follows the same flag.
    /// </summary>
    private void SetInteractionEnable(bool value)
    {
        windowController.LandscapeView.SendBtn.GetComponent<Collider>().enabled = value;
        windowController.PortraitView.SendBtn.GetComponent<Collider>().enabled = value;
        windowController.LandscapeView.InviteBtn.GetComponent<Collider>().enabled = value;
        windowController.PortraitView.InviteBtn.GetComponent<Collider>().enabled = value;
        if (value)
        {
            WindowsManager.instance.HideLoading();
        }
        else
        {
            WindowsManager.instance.ShowLoading();
        }
    }
}
