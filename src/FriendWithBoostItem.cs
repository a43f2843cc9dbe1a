/*
 * Shows one friend's avatar, full name and level, starting from a placeholder level of 99 that
 * Awake renders until LoadFriend sets the real value.
 */
using UnityEngine;

public class FriendWithBoostItem : MonoBehaviour
{	
	[SerializeField]
	UILabel name;
	[SerializeField]
	DownloadTexture avatar;
	[SerializeField]
	BitmapNumber level;	

	public void LoadFriend( string userID )
	{
		var friend = FriendsManager.friendsList.Find(i => i.SocialId == userID);

		avatar.url = friend.AvatarUrl;
		avatar.enabled = true;
		name.text = friend.FirstName + " " + friend.LastName;
		// The level is set only when the matching entry is a FriendData; other friend types keep
		// the previous value.
		var platformFriend = FriendsManager.friendsList.Find(i => i.SocialId == friend.SocialId) as FriendData;
		if (platformFriend != null)
			level.value = platformFriend.Level;
	}

	void Awake ()
	{		
		level.value = 99;
		level.Render();
	}
}
