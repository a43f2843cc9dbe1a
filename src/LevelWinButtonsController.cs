/*
 * Chooses which level-win buttons to show and wires their handlers. Signed-in users see separate
 * share and next-level buttons, or the combined share-and-next button when this instance belongs
 * to the fading part. Everyone else sees only next level. Sharing goes through the window's social
 * controller once a connection check passes.
 */
using UnityEngine;
using Garmerel.Native.Crossplatform;

public class LevelWinButtonsController: SocialFriendsButtonsBaseController
{
	[SerializeField] private	LevelWinWindowController windowController;
	[SerializeField] private	GameObject				closeBtn;
	[SerializeField] private	GameObject				nextLevelBtn;
	[SerializeField] private	GameObject				shareBtn;
	[SerializeField] private	GameObject				shareAndNextLeveBtn;
	[SerializeField] private	bool					isFadingPart = false;

	private void Start()
	{	if (IsAuth())
		{	if (isFadingPart)
			{	shareBtn.SetActive(false);
				nextLevelBtn.SetActive(false);
				shareAndNextLeveBtn.SetActive(true);
			}
			else
			{	shareBtn.SetActive(true);
				nextLevelBtn.SetActive(true);
				shareAndNextLeveBtn.SetActive(false);
			}
		}
		else
		{	shareBtn.SetActive(false);
			shareAndNextLeveBtn.SetActive(false);
			nextLevelBtn.SetActive(true);
		}

		UIEventListener.Get(shareBtn)           .onClick += OnShareClick;
		UIEventListener.Get(nextLevelBtn)       .onClick += OnNextLevelClick;
		UIEventListener.Get(shareAndNextLeveBtn).onClick += OnShareAndNextLevelClick;
		// Close listens to onPress and acts on the press itself, not on release.
		UIEventListener.Get(closeBtn)           .onPress += OnCloseClick;
	}

	#region IButtonsBase implementation
	public override void SetButtonsCollidersEnabled(bool value)
	{
		closeBtn.GetComponent<Collider>()            .enabled = value;
		nextLevelBtn.GetComponent<Collider>()        .enabled = value;
		shareBtn.GetComponent<Collider>()            .enabled = value;
		shareAndNextLeveBtn.GetComponent<Collider>() .enabled = value;
	}
	#endregion

	protected void OnCloseClick(GameObject btn, bool isPressed)
	{
		if (isPressed)
		{	windowController.Close(false, true);
		}
	}

	protected void OnShareClick(GameObject btn)
	{	if (IsAuth() && Controls.instance.viralityLevelWonBest)
		{	NetworkChecker.CheckConnection(
				() =>
				{	((LevelWinSocialFriendsController)windowController.SocialController).ShareWithFriends();
					shareBtn.GetComponent<UIButton>().isEnabled = false;
				},
				null
			);
		}
	}

	protected void OnNextLevelClick(GameObject btn)
	{	if (LevelScene.levelData.levelLib.id == 5 && TutorialController.instance.OnlyCheckNeedTutorial(100500))
	    {	Debug.LogWarning("Нужен туториал");
			windowController.Close(false, true);
	    }
	    else
	    {
	    	windowController.RunNextLevel();
	    }
	}

	/// <summary>
	/// Without the network this shows the internet alert and closes without advancing; without
	/// sign-in or the virality control it behaves like plain next level.
	/// </summary>
	protected void OnShareAndNextLevelClick(GameObject btn)
	{	if (IsAuth() && Controls.instance.viralityLevelWonBest)
		{	if (!DeviceInfo.IsNetworkAvailable())
			{	if (!DeviceInfo.IsNetworkAvailable())
				{	WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"),
				                                     LocaleManager.instance.GetItem("internet-alert"));
					windowController.Close(false, true);
					return;
				}
			}
			else
			{	((LevelWinSocialFriendsController)windowController.SocialController).ShareWithFriends();
				windowController.RunNextLevel();
			}
		}
		else
		{	OnNextLevelClick(btn);
		}
	}

	/// <summary>
	/// isAuth stays false unless IsOnVirality runs the lambda before returning, so the result
	/// reflects only a synchronous call.
	/// </summary>
	private bool IsAuth()
	{	bool isAuth = false;
		UserData.IsOnVirality(() => { isAuth = SettingsManager.IsSynchronized(); });
		return isAuth;
	}
}
