/*
 * Builds the boost choices for the start-level window from the level's boostBeforeStarts IDs and
 * records which boosts the player selects. Each item view reports toggles through SelectBoost,
 * which maintains StartBoosts. It reports purchases through UpdateBoosts, which refreshes every
 * item. With no boosts, the boost area's parent is hidden and a picture is shown instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class StartLevelBoostContentController : MonoBehaviour
{
	[SerializeField]
	GameObject boostsContent;
	[SerializeField]
	GameObject pictureContent;
	[SerializeField]
	StartLevelWindowController windowController;
	[SerializeField]
	GameObject boostItemPrefab;

	private List<int> startBoosts = new List<int>();
	private List<StartLevelBoostItemController> boostItems = new List<StartLevelBoostItemController>();

	/// <summary>
	/// Returns the live list, so callers see later selections; the empty setter ignores
	/// assignments.
	/// </summary>
	public List<int> StartBoosts
	{
		get { return startBoosts; }
		private set {}
	} 

	void Start ()
	{
		LoadBoosts();
		AddBoosts();
	}

	private void LoadBoosts ()
	{			//if no boosts to show
		if(windowController.levelLib.boostBeforeStarts.Count == 0)
		{
			boostsContent.transform.parent.gameObject.SetActive(false);
			pictureContent.SetActive(true);
			return;
		}		

		foreach(int i in windowController.levelLib.boostBeforeStarts)
		{
			var item = NGUITools.AddChild(boostsContent, boostItemPrefab).GetComponent<StartLevelBoostItemController>();
			var lib = BoostLibrary.instance.GetItem(i);
			item.Load(lib, SelectBoost, windowController.levelLib, UpdateBoosts);
			boostItems.Add(item);
		}
	}

	void AddBoosts()
	{
		foreach(var item in boostItems)
		{
			item.PostLoad();
		}
	}

	void SelectBoost(bool isSelect, BoostLibItem data)
	{
		// Removing an ID that was never added leaves the list unchanged.
		if (isSelect)
			startBoosts.Add(data.id);
		else
			startBoosts.Remove(data.id);
	}

	void UpdateBoosts()
	{
		foreach (var item in boostItems)
			item.UpdateBoost();
	}
}
