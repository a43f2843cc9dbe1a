/*
 * List item for the in-game friends tab that also shows level and total stars and keeps the window
 * controller's InGameFriendsIDs list in step with its tick.
 */
using UnityEngine;


public class TabFriendsItemInGameFriendsController : TabFriendsItemBaseController
{
    [SerializeField] protected UILabel levelLabel;
    [SerializeField] protected UILabel starLabel;


    private void Start()
    {
        // The check button is hidden when the freebie register date check fails; base.Start is
        // still called, so the click listener is registered.
        if (!UserDataManager.CheckFreebieRegisterDate())
        {
            checkFieldBtn.SetActive(false);
        }
        base.Start();
    }

    protected override void Load(object data)
    {
        SetAllData(data);
        // The tick comes from the shared list, since a pooled item shows different friends over
        // time.
        bool isChecked = windowController.InGameFriendsIDs.Contains(fbID);
        tickSprite.enabled = isChecked;
        IsCheck = isChecked;
    }

    private void SetAllData(object data)
    {
        FriendData fData = data as FriendData;
        SetAvatar(fData.AvatarUrl);
        SetName(fData.FirstName + " " + fData.LastName);
        SetSocialID(fData.SocialId);
        SetLevel(fData.Level);
        SetTotalStars(fData.SumStars);
    }


    private void SetLevel(int level)
    {
        levelLabel.text = level.ToString();
    }
    private void SetTotalStars(int totalStars)
    {
        starLabel.text = totalStars.ToString();
    }

    protected override void TurnOnTick()
    {
        base.TurnOnTick();
        // Skips the add when the ID is already listed, so check-all on ticked items adds no
        // duplicates.
        if (!windowController.InGameFriendsIDs.Contains(fbID))
        {
            windowController.InGameFriendsIDs.Add(fbID);
        }
    }

    protected override void TurnOffTick()
    {
        base.TurnOffTick();
        windowController.InGameFriendsIDs.Remove(fbID);
    }
}
