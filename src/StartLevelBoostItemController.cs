/*
 * Shows one boost in the start-level window as either an add button or a count toggle, and passes
 * clicks on to the owning content controller. Load stores the boost, level and two callbacks, then
 * picks a state. A locked boost hides both controls, an owned boost with a positive count shows
 * the toggle labelled with that count, and otherwise the add button stays. Pressing add opens the
 * purchase window, whose completion calls back through buyClickCallback so every item reruns
 * UpdateBoost.
 */
using System;
using UnityEngine;

public class StartLevelBoostItemController : MonoBehaviour
{
	[SerializeField]
	GameObject addBtn;
	[SerializeField]
	UIToggle toggle;
	[SerializeField]
	UISprite icon;

	private BoostLibItem boostLibItem;
	private LevelLibItem levelLibItem;
	private Action<bool, BoostLibItem> selectBoostCallback;
	private Action buyClickCallback;

	void Start ()
	{
		UIEventListener.Get(addBtn).onClick += OnAddClick;
		EventDelegate.Add( toggle.onChange, OnToggleChange );
	}

	public void Load (BoostLibItem libItem, Action<bool, BoostLibItem> selectBoostCallback, LevelLibItem levelLib, Action buyClickCallback)
	{
		boostLibItem = libItem;
		levelLibItem = levelLib;
		this.selectBoostCallback = selectBoostCallback;
		this.buyClickCallback = buyClickCallback;

		icon.spriteName = libItem.GetSpriteName();

		addBtn.gameObject.SetActive(true);
		toggle.gameObject.SetActive(false);

		// This flag is true when the player fails the boost's needs, and then both controls are
		// hidden.
		bool isLocked = !boostLibItem.needs.TestIsPlayerMeets( UserData.instance );
		// Owned means the boost's ID has an entry above zero; an entry of 0 keeps the add button.
		bool isInGame = UserData.instance.boosts.ContainsKey( boostLibItem.id ) && UserData.instance.boosts[boostLibItem.id] > 0;

		if(isLocked)
		{			
			addBtn.gameObject.SetActive(false);
			toggle.gameObject.SetActive(false);
		}		
		else if(isInGame)
		{			
			addBtn.gameObject.SetActive(false);
			toggle.gameObject.SetActive(true);
			toggle.transform.Find( "Label" ).GetComponent<UILabel>().text = UserData.instance.boosts[boostLibItem.id].ToString();
		}
	}

	/// <summary>
	/// Repeats Load's state choice after a purchase. Neither branch reactivates the add button, so
	/// an item that is neither locked nor owned keeps its current controls.
	/// </summary>
	public void UpdateBoost()
	{
		bool isLocked = !boostLibItem.needs.TestIsPlayerMeets( UserData.instance );
		bool isInGame = UserData.instance.boosts.ContainsKey( boostLibItem.id ) && UserData.instance.boosts[boostLibItem.id] > 0;

		if(isLocked)
		{			
			addBtn.gameObject.SetActive(false);
			toggle.gameObject.SetActive(false);
		}		
		else if(isInGame)
		{			
			addBtn.gameObject.SetActive(false);
			toggle.gameObject.SetActive(true);
			toggle.transform.Find( "Label" ).GetComponent<UILabel>().text = UserData.instance.boosts[boostLibItem.id].ToString();
		}
	}

	public void PostLoad()
	{
	}

	void AddBoostPreview(BoostLibItem data)
	{
	}

	void OnAddClick(GameObject btn)
	{
		WindowsManager.instance.ShowBoostBuy(levelLibItem, boostLibItem.id, UpdateBoosts);
	}

	private void UpdateBoosts()
	{
		if(buyClickCallback != null)
			buyClickCallback();
	}

	private void OnToggleChange()
	{
		// toggle.value is the new checked state, so checking adds the boost ID to the selection
		// and unchecking removes it.
		if(selectBoostCallback != null)
			selectBoostCallback(toggle.value, boostLibItem);
	}
}
