/*
 * List item for the all-friends tab; its tick is stored in the window controller's AllFriendsIDs,
 * keyed by social ID, with the item's InGame flag as the value.
 */
using UnityEngine;


public class TabFriendsItemAllFriendsController : TabFriendsItemBaseController
{
    protected override void Load(object data)
    {
        SetAllData(data);
        // Pooled items are reloaded with other friends, so the tick comes from the shared
        // collection.
        bool isChecked = windowController.AllFriendsIDs.ContainsKey(fbID);
        tickSprite.enabled = isChecked;
        IsCheck = isChecked;
    }

    private void SetAllData(object data)
    {
        BaseFriendData fData = data as BaseFriendData;
        SetAvatar(fData.AvatarUrl);
        SetName(fData.FirstName + " " + fData.LastName);
        SetSocialID(fData.SocialId);
    }

    protected override void TurnOnTick()
    {
        base.TurnOnTick();
        // Avoids adding the same ID twice when check-all ticks an item that is already ticked.
        if (!windowController.AllFriendsIDs.ContainsKey(fbID))
        {
            windowController.AllFriendsIDs.Add(fbID, InGame);
        }
    }

    protected override void TurnOffTick()
    {
        base.TurnOffTick();
        windowController.AllFriendsIDs.Remove(fbID);
    }
}
