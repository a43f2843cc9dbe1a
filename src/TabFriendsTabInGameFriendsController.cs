/*
 * Fills the in-game friends tab with mobile friends followed by social-only friends, and records
 * every shown id in the window's InGameFriendsIDs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TabFriendsTabInGameFriendsController : TabFriendsTabBaseController {

    override public void LoadItems()
    {
       

        List<BaseFriendData> mobileFriends = FriendsManager.mobileFriends;
        List<BaseFriendData> socialOnlyFriends = FriendsManager.socialOnlyFriends;

        var joined = new List<BaseFriendData>();
        joined.AddRange(mobileFriends);
        joined.AddRange(socialOnlyFriends);

        infiniteList.Load(new System.Collections.ArrayList(joined));
        StartCoroutine(ResetCoroutine());

        foreach (BaseFriendData data in joined)
        {
            // The Contains check keeps each id only once, even if it appears in both source lists
            // or was added by an earlier load.
            if (!windowController.InGameFriendsIDs.Contains(data.soicalID))
            {
                windowController.InGameFriendsIDs.Add(data.soicalID);
            }
        }
    }
}
