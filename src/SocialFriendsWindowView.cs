/*
 * One orientation's view of the social window. It starts with the top and auth panels both hidden,
 * and each setter shows one panel and makes it the current panel for animation. Neither setter
 * hides the other panel. Items are always loaded into the top panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class SocialFriendsWindowView : MonoBehaviour
{
	[SerializeField]
	private ChampionsPanelController topPanel;

	[SerializeField]
	private AuthPanelController authPanel;

	private IAnimatedSocialPanel currentPanel;

	public IAnimatedSocialPanel Panel => currentPanel;

	private void Start()
	{
		topPanel.gameObject.SetActive(false);
		authPanel.gameObject.SetActive(false);
	}

	public void SetTopPanel()
	{
		topPanel.gameObject.SetActive(true);
		currentPanel = topPanel;
	}

	public void SetAuthPanel()
	{
		authPanel.gameObject.SetActive(true);
		currentPanel = authPanel;
	}

	public void LoadAllItemsToPanel(Dictionary<SocialFriendsTopPlayerData.Places, SocialFriendsTopPlayerData> playerDatasDictionary)
	{
		topPanel.LoadAllItems(playerDatasDictionary);
	}
}
