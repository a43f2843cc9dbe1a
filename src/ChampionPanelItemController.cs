/*
 * Shows one entry of a top-three friends panel, with name, avatar, points, cup and border, and
 * lets the player send that friend a life. The owning panel sets the user ID first, because
 * SetName and OnSendLife both branch on the "self" marker. When pressed and the request limit
 * check passes, OnSendLife grants the life through the virality service and logs the send. It then
 * builds a localized message with the friend's sex filled in and opens a platform app request to
 * that one friend.
 */
using UnityEngine;
using Facebook.Unity;

public class ChampionPanelItemController : MonoBehaviour
{
	[SerializeField]
	private UILabel userName;
	[SerializeField]
	private DownloadTexTop userPhoto;
	[SerializeField]
	private UILabel points;
	[SerializeField]
	private UISprite cup;
	[SerializeField]
	private UISprite border;
	[SerializeField]
	private UIWidget userTexture;
	/// <summary>
	/// Holds the friend's social ID, or "self" for the local player, who can never be sent a life.
	/// </summary>
	[SerializeField]
	private string user_id = string.Empty;

	private void OnSendLife(GameObject btn, bool isPressed)
	{
		if(isPressed && !FriendsManager.CheckRequestLimitExceeded())
		{			
			if(user_id == "self")
			{
				return;
			}
			TALTETRA.RequestVirality.GiveLife(user_id);

			ViralityLibItem virality = ViralityLibrary.instance.GetByType(constKeys.SHARE_CHAMPIONS_LIFE);
			LogTable.AddTransactionPlatformAction(virality.id, true, UserData.instance.socialID, user_id, "send");

			// The macro pair replaces the {friend.sex:sex} placeholder in the wall message with
			// the platform sex of the friend found by the same user_id.
			var message = LocaleManager.instance.ReplaceMacrosItem( virality.wallMessage, 
				new[] { "{friend.sex:sex}", FriendsManager.GetBySocialId(user_id).PlatformSex } );

			UserData.IsOnVirality(()=>
				{
					FB.AppRequest(
						message:message, 
						actionType: OGActionType.SEND, 
						objectId: "YOUR_FACEBOOK_OBJECT_ID",
						to: new[] { user_id });
				}
			);
		}
	}

	public void SetUserID (string userId)
	{
		user_id = userId;
	}

	public void SetName (string userName)
	{
		this.userName.text = userName;
		// The label's font is refreshed through its translator, if one is attached, before the
		// unsupported-symbol check runs on the new text.
		var translator = this.userName.gameObject.GetComponent<LabelTranslator>();
		if (translator != null)
			translator.FontChange();
		if (user_id == "self")
			LabelExtentions.CheckYourNameHasNotSupportedSymbols(this.userName);
		else
			LabelExtentions.CheckFriendsNameHasNotSupportedSymbols(this.userName);
	}

	public void SetAvatar (string avatarUrl)
	{
		userPhoto.url = avatarUrl;
		userPhoto.gameObject.SetActive(true);
	}

	public void SetPoints (int userPoints)
	{
		points.text = userPoints.ToString();
	}

	public void SetCup (string spriteName)
	{
		cup.spriteName = spriteName;
	}

	public void SetBorder (string spriteName)
	{
		border.spriteName = spriteName;
	}
}
