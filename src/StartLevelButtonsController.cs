/*
 * Handles the start-level window's close and play buttons, recording the choice in ToMap or ToPlay
 * before closing the window so the window's OnClosed can act on it. In a level scene ToMap is
 * already set in Start, so closing without pressing play still counts as going to the map.
 */
using UnityEngine;
 
public class StartLevelButtonsController : SocialFriendsButtonsBaseController
{
	[SerializeField]
	StartLevelWindowController windowController;
	[SerializeField]
	GameObject closeBtn;
	[SerializeField]
	GameObject playBtn;

	public bool ToPlay { get; private set; }
	public bool ToMap { get; private set; }

	void Start ()
	{
		UIEventListener.Get(closeBtn).onPress += OnCloseClick;
		UIEventListener.Get(playBtn).onClick += OnPlayClick;

		if(GlobalSceneManager.instance.IsLevelScene())
			ToMap = true;
	}

	public override void SetButtonsCollidersEnabled(bool value)
	{
		closeBtn.GetComponent<Collider>().enabled = value;
		playBtn.GetComponent<Collider>().enabled = value;
	}

	void OnCloseClick (GameObject btn, bool isPressed)
	{
		if(isPressed)
		{
			ToMap = true;
			windowController.Close(false, true);
		}
	}

	void OnPlayClick (GameObject btn)
	{
		ToPlay = true;
		windowController.Close(false, true);
	}
}
