/*
 * Shows one row of the presents list in an NGUI layout. It switches between a system-message look
 * and a user-message look, between a life icon and a boost icon, and between give and ask button
 * captions. Both icon setters hide the give and ask captions, so a label setter has to run after
 * them for a caption to show. Each label setter also fills the description from a locale key.
 */
using UnityEngine;

/// <summary>
/// Класс отвечает за визуализацию одного элемента в списке подарков.
/// </summary>
public class PresentsItemView : MonoBehaviour
{
	[SerializeField]
	private GameObject avatarGameObject;
	[SerializeField]
	private UILabel descriptionLabel;
	[SerializeField]
	private UILabel timeLabel;
	[SerializeField]
	private UILabel nameLabel;
	[SerializeField]
	private GameObject systemMessageLabel;
	[SerializeField]
	private GameObject userMessageGameObject;
	[SerializeField]
	private GameObject lifeIconGameObject;
	[SerializeField]
	private GameObject boostIconGameObject;
	[SerializeField]
	private GameObject userMassegGiveButtonLabel;
	[SerializeField]
	private GameObject userMassegAskButtonLabel;

	public void SetUserAvatar(string avatarUrl)
	{
		// The object is deactivated while the url changes and then reactivated, so enable-time
		// logic on its components runs again with the new url.
		avatarGameObject.SetActive(false);
		avatarGameObject.GetComponent<DownloadTexTop>().url = avatarUrl;
		avatarGameObject.SetActive(true);
	}

	public void SetSystemAvatar(Texture systemTex)
	{
		avatarGameObject.GetComponent<DownloadTexTop>().enabled = false;
		avatarGameObject.GetComponent<UITexture>().mainTexture = systemTex;
	}

	public void TurnOnUserMessage()
	{
		systemMessageLabel.SetActive(false);
		userMessageGameObject.SetActive(true);
	}

	public void SetSystemLabels(string message)
	{
		userMessageGameObject.SetActive(false);
		systemMessageLabel.SetActive(true);
		// The text goes to the UILabel on the system message object, which is separate from
		// nameLabel and descriptionLabel.
		systemMessageLabel.GetComponent<UILabel>().text = message;
	}

	public void SetIconForLife()
	{
		boostIconGameObject.SetActive(false);
		lifeIconGameObject.SetActive(true);
		userMassegGiveButtonLabel.SetActive(false);
		userMassegAskButtonLabel.SetActive(false);
	}

	public void SetIconForBoost(string iconName)
	{
		userMassegGiveButtonLabel.SetActive(false);
		userMassegAskButtonLabel.SetActive(false);
		lifeIconGameObject.SetActive(false);
		boostIconGameObject.SetActive(true);
		boostIconGameObject.GetComponent<UISprite>().spriteName = iconName;
	}

	public void SetLabelForGiveGift()
	{
		userMassegGiveButtonLabel.SetActive(true);
		descriptionLabel.text = LocaleManager.instance.GetItem("present-window-description-give-gift", null);
	}

	public void SetLabelForGiveLife()
	{
		userMassegGiveButtonLabel.SetActive(true);
		descriptionLabel.text = LocaleManager.instance.GetItem("present-window-description-give-life", null);
	}

	public void SetLabelForAskGift()
	{
		userMassegAskButtonLabel.SetActive(true);
		descriptionLabel.text = LocaleManager.instance.GetItem("present-window-description-ask-gift", null);
	}

	public void SetLabelForAskLife()
	{
		userMassegAskButtonLabel.SetActive(true);
		descriptionLabel.text = LocaleManager.instance.GetItem("present-window-description-ask-life", null);
	}

	public void SetLeftedGiftTime(string time)
	{
		timeLabel.text = time;
	}

	public void SetFriendNameLabel(string firstName, string lastName)
	{
		// Joined with one space, so an empty last name leaves a trailing space: "Ann" and "" give
		// "Ann ".
		nameLabel.text = firstName + " " + lastName;
	}
}
