using System;
using UnityEngine;

/// <summary>
/// The tutorial cat with its speech bubble: the text of a scenario's step (locale key
/// "tutorial_SCENARIO_STEP"). Its button runs the callback of the step; while it is on screen the
/// scenario is TutorialController's current one.
/// </summary>
public class TutorialHelpWindowController : MonoBehaviour
{
	#region Fields
	[SerializeField]
	private UILabel textLabel;
	[SerializeField]
	private GameObject okBtn;

	private Action callback;
	#endregion

	#region Methods
	private void Start()
	{
		UIEventListener.Get(okBtn).onClick += OnOkClick;
	}

	/// <summary>
	/// The cat goes with the map, and its scenario and the map's input lock end with it.
	/// </summary>
	private void OnDestroy()
	{
		TutorialController.instance.Clear();
		HiderWithHighlightedAreaManager.Instance.IsLock = false;
	}

	public void Load(int scenarioId, Action callback = null)
	{
		ChangeText(scenarioId, callback, 0);
	}

	public void ChangeText(int scenarioId, Action callback, int step)
	{
		this.callback = callback;
		// Escape waits for the scenario the map started and the player still has to pass, not for
		// one shown again or passed as the cat loads.
		if (TutorialController.instance.NotEndedScenario == scenarioId)
		{
			TutorialController.currentScenario = scenarioId;
		}
		textLabel.text = LocaleManager.instance.GetItem("tutorial_" + scenarioId + "_" + step);
	}

	private void OnOkClick(GameObject btn)
	{
		if (callback != null)
		{
			callback();
		}
	}
	#endregion
}
