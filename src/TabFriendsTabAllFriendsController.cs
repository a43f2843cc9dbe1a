/*
 * Fills the all-friends tab with friends who are not in the app, and registers each one's id in
 * the window's AllFriendsIDs with the value false.
 */
using UnityEngine;
using System.Collections;

public class TabFriendsTabAllFriendsController : TabFriendsTabBaseController {

    override public void LoadItems()
    {
        infiniteList.Load(new System.Collections.ArrayList(FriendsManager.notAppFriends));

        foreach (BaseFriendData data in FriendsManager.notAppFriends)
        {
            try
            {
                // Any exception from Add is swallowed, so one failing id does not stop the loop.
                windowController.AllFriendsIDs.Add(data.soicalID, false);
            }
            catch { }
            
        }
        StartCoroutine(ResetCoroutine());
    }
}
