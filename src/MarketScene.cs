/*
 * Market scene behaviour: while it is alive, Escape saves user data and returns to the map, the
 * handler being added in Awake and removed in OnDestroy.
 */
using UnityEngine;

public class MarketScene : BaseScene
{
	protected override void Awake()
	{
		base.Awake();
		Main.instance.onEscapeClick += GoToMap;
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Main.instance.onEscapeClick -= GoToMap;
	}

	private void GoToMap()
	{
		UserData.instance.Save(false);
		GlobalSceneManager.instance.ShowMap(0, null);
	}
}
