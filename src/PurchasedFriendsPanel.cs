/*
 * Activates one friend slot per given ID, in order; the ID values themselves are not read.
 */
using UnityEngine;

public class PurchasedFriendsPanel : MonoBehaviour
{	
	[SerializeField]
	FriendWithBoostItem[] friendItems;


	public void ShowFriends(string[] ids)
	{
		for (int i = 0; i < ids.Length; i++)
		{
			friendItems[i].gameObject.SetActive(true);
		}
	}
}
