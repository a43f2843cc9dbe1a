using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Moves between the game's scenes (start, map, level, market, presents, video ads) behind the
/// splash, and keeps what outlives them: the map camera with its touch controls and the screen
/// orientation. Lives in the boot scene and survives scene loads.
/// </summary>
public class GlobalSceneManager : MonoBehaviour
{
	#region Scene names

	private const string BOOT_SCENE = "Boot";
	private const string START_SCENE = "Start";
	private const string MAP_SCENE = "Map";
	private const string LEVEL_SCENE = "Level";
	private const string MARKET_SCENE = "Market";
	private const string PRESENTS_SCENE = "Presents";
	private const string VIDEO_ADV_SCENE = "VideoAdv";

	#endregion

	#region Fields

	/// <summary>
	/// How long the splash covers a change of scene or orientation, in seconds.
	/// </summary>
	public static float splashDuration = 1f;

	/// <summary>
	/// The longest a panel animation takes, in seconds.
	/// </summary>
	public static float maxTimeForAnimation = 0.5f;

	public static bool PresentWinActive;

	public static bool AllFriendWinActive;

	public static GlobalSceneManager instance { get; private set; }

	/// <summary>
	/// True while the game loads at launch; StartScene clears it when the loading bar is full.
	/// </summary>
	public bool isLoad { get; set; }

	public bool hasSplash { get; private set; }

	/// <summary>
	/// The map's camera, a child of this object named "tk2dCamera" (TouchMove finds it by that name).
	/// </summary>
	public tk2dCamera mainCamera { get; private set; }

	public ScreenOrientation screenOrientation { get; private set; }

	public event Action<ScreenOrientation> onScreenOrientationChange;

	#endregion

	#region Mono

	private void Awake()
	{
		instance = this;
		isLoad = true;
		hasSplash = true;

		mainCamera = GetComponentInChildren<tk2dCamera>();
		screenOrientation = Screen.orientation;

		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Polls the screen, so subscribers hear of each change of orientation once.
	/// </summary>
	private void Update()
	{
		if (Screen.orientation != screenOrientation)
		{
			screenOrientation = Screen.orientation;
			if (onScreenOrientationChange != null)
			{
				onScreenOrientationChange(screenOrientation);
			}
		}
	}

	#endregion

	#region Scene checks

	/// <summary>
	/// The boot scene is the start screen too, in load mode.
	/// </summary>
	public bool IsStartScene()
	{
		string scene = SceneManager.GetActiveScene().name;
		return scene == START_SCENE || scene == BOOT_SCENE;
	}

	public bool IsMapScene()
	{
		return SceneManager.GetActiveScene().name == MAP_SCENE;
	}

	public bool IsLevelScene()
	{
		return SceneManager.GetActiveScene().name == LEVEL_SCENE;
	}

	public bool IsMarketScene()
	{
		return SceneManager.GetActiveScene().name == MARKET_SCENE;
	}

	public bool IsPresentsScene()
	{
		return SceneManager.GetActiveScene().name == PRESENTS_SCENE;
	}

	#endregion

	#region Show scenes

	public void ShowStart()
	{
		LoadScene(START_SCENE);
	}

	public void ShowMap()
	{
		ShowMap(0);
	}

	/// <summary>
	/// levelId 0 opens the map at the player's current level.
	/// </summary>
	public void ShowMap(int levelId)
	{
		ShowMap(levelId, null);
	}

	/// <summary>
	/// A camera position, when given, wins over the level's position.
	/// </summary>
	public void ShowMap(int levelId, MapLastPosition cameraPosition)
	{
		MapScene.toLevelId = levelId;
		MapScene.lastPosition = cameraPosition;
		LoadScene(MAP_SCENE);
	}

	/// <summary>
	/// After signing in: the map at the level being looked at when on the map, else at the
	/// current level.
	/// </summary>
	public void ShowMapAccordingToContext()
	{
		if (IsMapScene())
		{
			ShowMap(MapScene.toLevelId);
		}
		else
		{
			ShowMap(0);
		}
	}

	/// <summary>
	/// Starts the level with the boosts picked before it.
	/// </summary>
	public void ShowLevel(LevelLibItem levelLib, List<int> startBoosts = null)
	{
		LevelScene.toLevelLib = levelLib;
		LevelScene.toStartBoosts = startBoosts != null ? startBoosts : new List<int>();
		LoadScene(LEVEL_SCENE);
	}

	public void ShowMarket()
	{
		LoadScene(MARKET_SCENE);
	}

	public void ShowPresents()
	{
		PresentWinActive = true;
		LoadScene(PRESENTS_SCENE);
	}

	public void ShowVideoAdv()
	{
		LoadScene(VIDEO_ADV_SCENE);
	}

	/// <summary>
	/// The friends window over the current scene; isGive picks giving lives over asking for them.
	/// </summary>
	public void ShowFriends(bool isGive = true)
	{
		WindowsManager.instance.ShowAllFriends(isGive);
	}

	/// <summary>
	/// The splash covers the change; the new scene hides it when it is ready.
	/// </summary>
	private void LoadScene(string sceneName)
	{
		ShowSplash();
		SceneManager.LoadScene(sceneName);
	}

	#endregion

	#region Splash

	public void ShowSplash()
	{
		hasSplash = true;
		SplashController.instance.gameObject.SetActive(true);
	}

	public void HideSplash()
	{
		hasSplash = false;
		SplashController.instance.gameObject.SetActive(false);
	}

	#endregion

	/// <summary>
	/// Turns the map camera's drag and zoom on or off.
	/// </summary>
	public void TouchControlsSetActive(bool active)
	{
		mainCamera.GetComponent<TouchMove>().enabled = active;
		mainCamera.GetComponent<TouchZoom>().enabled = active;
	}
}
