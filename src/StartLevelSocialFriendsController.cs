/*
 * Adapts the social friends block to the start-level window: it reads the level from the window
 * before the base Start runs, reports that level's id as the level number, and shows only the top
 * panel.
 */
using UnityEngine;

public class StartLevelSocialFriendsController : SocialFriendsBaseController
{
	private LevelLibItem levelLib;

	public override void Start()
	{
		levelLib = (windowController as StartLevelWindowController).levelLib;
		base.Start();
	}

	protected override int GetLevelNumber()
	{
		return levelLib.id;
	}

	protected override void Show()
	{
		ShowTopPanel();
	}
}
