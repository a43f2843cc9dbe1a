/*
 * A help window whose Start wires five topic buttons to their click handlers. Its close handler
 * closes the window and then shows the map.
 */
using UnityEngine;

public class HelpWindowController : WindowController
{
	[SerializeField]
	protected GameObject closeBtn;

	[SerializeField]
	protected GameObject mainRulesBtn;

	[SerializeField]
	protected GameObject combinations_1_Btn;

	[SerializeField]
	protected GameObject combinations_2_Btn;

	[SerializeField]
	protected GameObject levelTypes_1_Btn;

	[SerializeField]
	protected GameObject levelTypes_2_Btn;

	protected override void Start()
	{
		base.Start();
		UIEventListener.Get(mainRulesBtn).onClick += OnMainRulesClick;
		UIEventListener.Get(combinations_1_Btn).onClick += OnCombinations1Click;
		UIEventListener.Get(combinations_2_Btn).onClick += OnCombinations2Click;
		UIEventListener.Get(levelTypes_1_Btn).onClick += OnLevelTypes1Click;
		UIEventListener.Get(levelTypes_2_Btn).onClick += OnLevelTypes2Click;
	}

	/// <summary>
	/// Acts on press-down and calls ShowMap with 0 and null, the same arguments the fail window
	/// uses when it does not target a specific level.
	/// </summary>
	protected void OnCloseClick(GameObject btn, bool isPressed)
	{
		if (isPressed)
		{
			Close(false, true);
			GlobalSceneManager.instance.ShowMap(0, null);
		}
	}

	protected void OnMainRulesClick(GameObject btn)
	{
	}

	protected void OnCombinations1Click(GameObject btn)
	{
	}

	protected void OnCombinations2Click(GameObject btn)
	{
	}

	protected void OnLevelTypes1Click(GameObject btn)
	{
	}

	protected void OnLevelTypes2Click(GameObject btn)
	{
	}
}
