/*
 * Fills one row of a scrolling friends list and handles its send-life and invite buttons.
 * InfiniteItemBehavior calls Load with each row's data. Load picks which button shows, and whether
 * it is enabled, from the data's type, the invited-friends list and the sent-invite list, then
 * sets the name and avatar. Clicks go through NetworkChecker to Send or Invite. If the request
 * limit has been reached, these disable every button tagged "AllFriendBtn". Otherwise they ask for
 * confirmation and send the platform request, showing a loading window that the response callback
 * hides.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AllFriendController : MonoBehaviour {

    [SerializeField]
    UILabel nameLabel;
    [SerializeField]
    UITexture avatarIcon;
    [SerializeField]
    GameObject sendButton;
    [SerializeField]
    GameObject inviteButton;

    private BaseFriendData friendData;

    void Awake()
    {
        // Registering in Awake, before Start, lets the list call Load as soon as it builds the
        // row.
        GetComponent<InfiniteItemBehavior>().loadProcess = Load;
        avatarIcon.gameObject.GetComponent<DownloadTexTop>().gameObject.SetActive(false);
    }

    void Start () {
        UIEventListener.Get(sendButton).onClick += onSendButtonClick;
        UIEventListener.Get(inviteButton).onClick += onInviteButtonClick;
    }

    public void Load(object data)
    {
        // Rows are reused for different data, so each branch below sets both buttons' visibility
        // explicitly rather than relying on the previous state.
        friendData = data as BaseFriendData;
        
        if (friendData is FriendData)
        {
            inviteButton.SetActive(false);
            sendButton.SetActive(true);
            NguiHelper.setButtonEnabled(sendButton.GetComponent<UIButton>(), ((FriendData)friendData).CanSendLife);
        }
        else if (friendData is SocialFriendData)
        {
            if(!FriendsManager.GetInviteFriends().Contains(friendData.SocialId))
            {
                inviteButton.SetActive(true);
                // The invite button stays enabled only while the id is absent from notAppInvites.
                // Invite adds the id there on confirmation, so once friend X is invited, later
                // loads of X show the button greyed.
                NguiHelper.setButtonEnabled(inviteButton.GetComponent<UIButton>(), UserData.instance.notAppInvites.IndexOf(friendData.SocialId) < 0);
                sendButton.SetActive(false);
            }
            else
            {
                // Friends already in the invited-friends list get a visible but disabled invite
                // button.
                inviteButton.SetActive(true);
                NguiHelper.setButtonEnabled(inviteButton.GetComponent<UIButton>(), false);
                sendButton.SetActive(false);
            }
        }
     
        SetName(friendData.FirstName + " " + friendData.LastName);
        SetAvatar(friendData.AvatarUrl);
        
        // This check runs after the per-row setup, so it overrides any enabled state set above,
        // and it does so for every row with the tag, not just this one.
        if(FriendsManager.CheckRequestLimitExceeded())
        {
            GameObject[] allFriendBtns = GameObject.FindGameObjectsWithTag("AllFriendBtn");
            foreach(GameObject btn in allFriendBtns)
            {
                NguiHelper.setButtonEnabled(btn.GetComponent<UIButton>(), false);
            }
        }
    }

    private void onSendButtonClick(GameObject btn)
    {
        NetworkChecker.CheckConnection(Send);
    }

    private void Send()
    {
		if(FriendsManager.CheckRequestLimitExceeded())
		{
			GameObject[] allFriendBtns = GameObject.FindGameObjectsWithTag("AllFriendBtn");
			foreach(GameObject btn in allFriendBtns)
			{
				NguiHelper.setButtonEnabled(btn.GetComponent<UIButton>(), false);
			}
		}
		else
		{
			// GiveLife is sent before the confirmation dialog appears. The button is disabled and
			// CanSendLife is cleared whatever the user answers.
			TALTETRA.RequestVirality.GiveLife(friendData.SocialId);
           
			var vir = ViralityLibrary.instance.GetByType((uint)EViralities.RequestGiveLife);
			NguiHelper.setButtonEnabled(sendButton.GetComponent<UIButton>(), false);
			((FriendData)friendData).CanSendLife = false;

			Action<bool> callback = isOk =>
			{ 
				if(isOk)
				{
					WindowsManager.instance.ShowLoading();
					PlatformCurrent.Notification(vir.wallMessage, new[] { friendData.SocialId }, "give_life", OnSendNotificationDone);
				}
			};
      
			// The confirmation text is the localized template with its "{text}" placeholder
			// replaced by the virality's wall message.
			string confirm = LocaleManager.instance.GetItem("request-confirm").Replace("{text}", vir.wallMessage);
			WindowsManager.instance.ShowConfirm(confirm, callback);
		}
    }

	private void OnSendNotificationDone(List<SocialResponse> response)
    {  
        WindowsManager.instance.HideLoading();
    }

    private void onInviteButtonClick(GameObject btn)
    {
        NetworkChecker.CheckConnection(Invite);
    }

    private void Invite()
    {
		if(FriendsManager.CheckRequestLimitExceeded())
		{
			GameObject[] allFriendBtns = GameObject.FindGameObjectsWithTag("AllFriendBtn");
			foreach(GameObject btn in allFriendBtns)
			{
				NguiHelper.setButtonEnabled(btn.GetComponent<UIButton>(), false);
			}
		}
		else
		{
			Action<bool> callback = isOk =>
			{
				if(isOk)
				{            
					WindowsManager.instance.ShowLoading();
					// The id is recorded in notAppInvites only on confirmation; Load later reads
					// that list to keep this button disabled.
					UserData.instance.notAppInvites.Add(friendData.SocialId);
					NguiHelper.setButtonEnabled(inviteButton.GetComponent<UIButton>(), false);
					PlatformCurrent.Invite(ViralityLibrary.instance.GetByType(ViralityType.APP_REQUEST_MAIN).wallMessage, new[] { friendData.SocialId }, "invite", OnInviteNotificationDone);
				}
			};
    
			string confirm = LocaleManager.instance.GetItem("invite-confirm");
			WindowsManager.instance.ShowConfirm(confirm, callback);	  
		}
    }

	private void OnInviteNotificationDone(List<SocialResponse> response)
    {
        WindowsManager.instance.HideLoading();
    }
    
    public void SetName(string name)
    {
        nameLabel.text = name;

        var labelTranslator = nameLabel.gameObject.GetComponent<LabelTranslator>();
        if (labelTranslator != null)
            labelTranslator.FontChange();
        nameLabel.CheckFriendsNameHasNotSupportedSymbols();
    }

    public void SetAvatar(string avatarUrl)
    {
        // Switching the downloader's object off and on around the URL change restarts its enable
        // cycle with the new URL already set.
        avatarIcon.gameObject.GetComponent<DownloadTexTop>().gameObject.SetActive(false);
        avatarIcon.gameObject.GetComponent<DownloadTexTop>().url = avatarUrl;
        avatarIcon.gameObject.GetComponent<DownloadTexTop>().gameObject.SetActive(true);
    }
}
