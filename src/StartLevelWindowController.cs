/*
 * Holds the level for the start-level window. When the window closes and play was pressed, it
 * starts that level with the selected boosts. Otherwise, in a level scene where ToMap is set, it
 * shows the map. Play is checked first, so it wins over the map.
 */
using UnityEngine;

public class StartLevelWindowController : SocialFriendsWindowController
{
	public LevelLibItem levelLib;

	[SerializeField]
	StartLevelBoostContentController boostContent;
	[SerializeField]
	StartLevelButtonsController buttonsController;

	protected override void OnClosed ()
	{
		if(buttonsController.ToPlay)
		{
			GlobalSceneManager.instance.ShowLevel(levelLib, boostContent.StartBoosts);
		}
		else if(GlobalSceneManager.instance.IsLevelScene() && buttonsController.ToMap)
		{
			GlobalSceneManager.instance.ShowMap(0);
		}


		base.OnClosed();
	}

	public void Load( LevelLibItem levelLib )
	{		
		this.levelLib = levelLib;
	}
}
