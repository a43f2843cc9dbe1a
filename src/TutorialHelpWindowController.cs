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

	private void OnDestroy()
	{
		TutorialController.currentScenario = -1;
	}

	public void Load(int scenarioId, Action callback = null)
	{
		ChangeText(scenarioId, callback, 0);
	}

	public void ChangeText(int scenarioId, Action callback, int step)
	{
		this.callback = callback;
		// Escape waits for a scenario the player still has to pass, not for one shown again.
		if (TutorialController.instance.OnlyCheckNeedTutorial(scenarioId))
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
