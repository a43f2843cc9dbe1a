/// <summary>
/// Which tutorial scenarios the player still needs, from the passed scenarios kept in the player's
/// PlayerTutorialData, and which one is running.
/// </summary>
public class TutorialController
{
	private static TutorialController _instance;

	/// <summary>
	/// The scenario whose help is on screen now; -1 when none is.
	/// </summary>
	public static int currentScenario = -1;

	/// <summary>
	/// Whether the map may show the tutorial cat; set by MapUI from the current level.
	/// </summary>
	public static bool CanToShowCat;

	/// <summary>
	/// The scenario CheckNeedTutorial last started; it ends (Clear) when the cat that shows it goes
	/// with the map.
	/// </summary>
	private int startedScenario;

	public static TutorialController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new TutorialController();
			}
			return _instance;
		}
	}

	/// <summary>
	/// The started scenario while the player has not passed it yet; 0 otherwise.
	/// </summary>
	public int NotEndedScenario
	{
		get
		{
			if (startedScenario > 0 && !UserData.instance.tutorial.TestScenarioPassed(startedScenario))
			{
				return startedScenario;
			}
			return 0;
		}
	}

	public static int GetCurrentScenario()
	{
		return currentScenario;
	}

	/// <summary>
	/// Whether the scenario is still to be shown, with no other effect.
	/// </summary>
	public bool OnlyCheckNeedTutorial(int scenario)
	{
		return !UserData.instance.tutorial.TestScenarioPassed(scenario);
	}

	/// <summary>
	/// Like OnlyCheckNeedTutorial, and a scenario still to be shown becomes the started one.
	/// </summary>
	public bool CheckNeedTutorial(int scenario)
	{
		bool need = OnlyCheckNeedTutorial(scenario);
		if (need)
		{
			startedScenario = scenario;
		}
		return need;
	}

	public void Clear()
	{
		startedScenario = 0;
		currentScenario = -1;
	}
}
