/*
 * Fills one row of the in-game friends list with name, online state, level, stars and avatar, and
 * forwards gift-button clicks. InfiniteItemBehavior calls Load with each row's FriendData. On a
 * click, if the request limit has been reached, every button tagged "FriendGiftButton" is
 * disabled. The friend's social id is then passed to the onClickCallback of the scene's
 * FriendsWindowController either way.
 */
using UnityEngine;

public class FriendController : MonoBehaviour {

    [SerializeField]
    protected UILabel nameLabel;
    [SerializeField]
    protected UITexture avatarIcon;
    [SerializeField]
    protected UILabel levelLabel;
    [SerializeField]
    protected UILabel starLabel;
    [SerializeField]
    protected UIButton giftButton;
    [SerializeField]
    protected UILabel onlineLabel;
    

    private FriendData friendData;

    private GameObject[] friendGiftButtons;

    void Awake()
    {
        // Registered in Awake so the list can call Load as soon as it creates the row.
        GetComponent<InfiniteItemBehavior>().loadProcess = Load;
        avatarIcon.gameObject.GetComponent<DownloadTexture>().gameObject.SetActive(false);
    }

	void Start () {
        UIEventListener.Get(giftButton.gameObject).onClick += onButtonClick;
	}

    public void Load(object data)
    {
        friendData = data as FriendData;
     
        SetName(friendData.FirstName);
        SetOnline(friendData.IsOnline);
        SetLevel(friendData.Level);
        SetTotalStars(friendData.SumStars);
        SetAvatar(friendData.AvatarUrl);
    }

    private void onButtonClick(GameObject btn)
    {
        if(FriendsManager.CheckRequestLimitExceeded())
        {
            friendGiftButtons = GameObject.FindGameObjectsWithTag("FriendGiftButton");
            foreach(GameObject btnGift in friendGiftButtons)
            {
                NguiHelper.setButtonEnabled(btnGift.GetComponent<UIButton>(), false);
            }
        }

        // FindObjectOfType returns the first active FriendsWindowController in the scene, which
        // the callback receives as its second argument.
        var parentElement = FindObjectOfType<FriendsWindowController>();

        // The callback runs whether or not the limit check above disabled the gift buttons.
        if (parentElement.onClickCallback != null)
            parentElement.onClickCallback(friendData.SocialId, parentElement);
    }

    public void SetName(string name)
    {
        nameLabel.text = name;

        LabelTranslator labelTranslator = nameLabel.gameObject.GetComponent<LabelTranslator>();
        if (labelTranslator != null)
            labelTranslator.FontChange();

        nameLabel.CheckFriendsNameHasNotSupportedSymbols();
    }

    public void SetOnline(bool online)
    {
        // Online shows the "is_online" text in pure green; offline shows "is_offline" in pure red.
        string text = online ? LocaleManager.instance.GetItem("is_online") : LocaleManager.instance.GetItem("is_offline");
        Color color = online ? new Color(0f, 1f, 0f) : new Color(1f, 0f, 0f);
        onlineLabel.text = text;
        onlineLabel.color = color;
    }

    public void SetLevel(int level)
    {
        levelLabel.text = level.ToString();
    }

    public void SetTotalStars(int totalStars)
    {
        starLabel.text = totalStars.ToString();
    }

    public void SetAvatar(string avatarUrl)
    {
        // Switching the downloader's object off and on around the URL change restarts its enable
        // cycle with the new URL already set.
        avatarIcon.gameObject.GetComponent<DownloadTexture>().gameObject.SetActive(false);
        avatarIcon.gameObject.GetComponent<DownloadTexture>().url = avatarUrl;
        avatarIcon.gameObject.GetComponent<DownloadTexture>().gameObject.SetActive(true);
    }
}
