/*
 * One row in the presents list, kept in two copies: a landscape and a portrait PresentsItemView,
 * with only the one matching the current orientation active. Every setter writes both views, so a
 * rotation swaps layouts without losing content. Start finds the views, sets the initial layout
 * and subscribes to the parent OrientationController, and Update counts down to expireTime each
 * frame.
 */
using PFExtensions;
using System;
using UnityEngine;

public class PresentsItemController : MonoBehaviour
{
    private const string ACTION_GIVE = "give";

    private const string ACTION_ASK = "ask";

    /// <summary>
    /// Gift type value meaning a boost; any other gift type is treated as a life.
    /// </summary>
    private const string BOOST_TYPE_GIFT = "0";

    public string notificationID = string.Empty;

    public int expireTime;

    /// <summary>
    /// Set once the countdown first goes below zero.
    /// </summary>
    public bool timeExpired;

    public string friend_id = string.Empty;

    public int viralityID;

    [SerializeField]
    private GameObject uiLandscape;

    [SerializeField]
    private GameObject uiPortrait;

    private PresentsItemView viewLandscape;

    private PresentsItemView viewPortrait;

    /// <summary>
    /// The views are assigned here, so the setters below need Start to have run first.
    /// </summary>
    private void Start()
    {
        this.viewLandscape = this.uiLandscape.GetComponent<PresentsItemView>();
        this.viewPortrait = this.uiPortrait.GetComponent<PresentsItemView>();
        // The layout is set directly because the parent's orientation event may already have fired
        // before this subscribes.
        this.FirstCheckOrientation();
        OrientationController orientationController = gameObject.GetComponentInParent<OrientationController>();
        orientationController.ToLandscapeEvent += this.OnChangeOrientationToLandscape;
        orientationController.ToPortraitEvent += this.OnChangeOrientationToPortrait;
    }

    private void Update()
    {
        // Seconds until expiry on the PFExtension.GetTimestamp clock; e.g. expireTime 1000 at
        // timestamp 940 shows 60 seconds in both views.
        int secondsLeft = this.expireTime - PFExtension.GetTimestamp();
        // On the first frame past expiry only the flag is set and the labels are not updated.
        if (secondsLeft < 0 && !this.timeExpired)
        {
            this.timeExpired = true;
            return;
        }
        this.viewLandscape.SetLeftedGiftTime(PFExtension.SecondsToTime(secondsLeft, true, true, true));
        this.viewPortrait.SetLeftedGiftTime(PFExtension.SecondsToTime(secondsLeft, true, true, true));
    }

    public void SetTimeToExpire(int creationTime, int serverTime, int viralityPeriod)
    {
        // Expiry is the creation time plus the shared virality lifetime from Controls; e.g. 5000
        // plus a lifetime of 3600 gives 8600.
        this.expireTime = creationTime + Controls.instance.viralityLifetime;
    }

    public void SetAvatar(string avatarUrl)
    {
        this.viewLandscape.SetUserAvatar(avatarUrl);
        this.viewPortrait.SetUserAvatar(avatarUrl);
    }

    public void SetSystemAvatar(Texture systemTex)
    {
        this.viewLandscape.SetSystemAvatar(systemTex);
        this.viewPortrait.SetSystemAvatar(systemTex);
    }

    public void SetSystemLabels(string message)
    {
        this.viewLandscape.SetSystemLabels(message);
        this.viewPortrait.SetSystemLabels(message);
    }

    public void SetUserMessage()
    {
        this.viewLandscape.TurnOnUserMessage();
        this.viewPortrait.TurnOnUserMessage();
    }

    public void SetupButtonForSystem(string iconName, string giftType)
    {
        // Gift type "0" gets the given boost icon; any other type gets the life icon.
        if (giftType == BOOST_TYPE_GIFT)
        {
            this.viewLandscape.SetIconForBoost(iconName);
            this.viewPortrait.SetIconForBoost(iconName);
            return;
        }
        this.viewLandscape.SetIconForLife();
        this.viewPortrait.SetIconForLife();
    }

    public void SetDescription(string actionType, string giftType)
    {
        // Give and ask each pair with gift or life: give with "0" sets the give-gift label, give
        // with another type give-life, ask with "0" ask-gift, ask with another type ask-life; any
        // other action type leaves the labels as they were.
        if (actionType != ACTION_GIVE || giftType != BOOST_TYPE_GIFT)
        {
            if (actionType == ACTION_GIVE && giftType != BOOST_TYPE_GIFT)
            {
                this.viewLandscape.SetLabelForGiveLife();
                this.viewPortrait.SetLabelForGiveLife();
            }
            else if (actionType == ACTION_ASK && giftType == BOOST_TYPE_GIFT)
            {
                this.viewLandscape.SetLabelForAskGift();
                this.viewPortrait.SetLabelForAskGift();
            }
            else if (actionType == ACTION_ASK && giftType != BOOST_TYPE_GIFT)
            {
                this.viewLandscape.SetLabelForAskLife();
                this.viewPortrait.SetLabelForAskLife();
            }
            return;
        }
        this.viewLandscape.SetLabelForGiveGift();
        this.viewPortrait.SetLabelForGiveGift();
    }

    public void SetFriendNameLabel(string firstName, string lastName)
    {
        this.viewLandscape.SetFriendNameLabel(firstName, lastName);
        this.viewPortrait.SetFriendNameLabel(firstName, lastName);
    }

    private void FirstCheckOrientation()
    {
        // Unknown and AutoRotation start in the landscape layout, matching
        // OrientationController.IsLandscape for those values.
        switch (Screen.orientation)
        {
            case ScreenOrientation.Unknown:
            case ScreenOrientation.LandscapeLeft:
            case ScreenOrientation.LandscapeRight:
            case ScreenOrientation.AutoRotation:
                this.OnChangeOrientationToLandscape(this, EventArgs.Empty);
                break;
            default:
                this.OnChangeOrientationToPortrait(this, EventArgs.Empty);
                break;
        }
    }

    private void OnChangeOrientationToLandscape(object sender, EventArgs e)
    {
        this.uiLandscape.SetActive(true);
        this.uiPortrait.SetActive(false);
    }

    private void OnChangeOrientationToPortrait(object sender, EventArgs e)
    {
        this.uiLandscape.SetActive(false);
        this.uiPortrait.SetActive(true);
    }

    private void OnDestroy()
    {
        OrientationController orientationController = gameObject.GetComponentInParent<OrientationController>();
        // The handlers are removed only when a parent OrientationController is still found.
        if (orientationController == null)
        {
            return;
        }
        orientationController.ToLandscapeEvent -= this.OnChangeOrientationToLandscape;
        orientationController.ToPortraitEvent -= this.OnChangeOrientationToPortrait;
    }
}
