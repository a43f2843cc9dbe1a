/*
 * Drives the accept and cancel buttons of one present row. Start wires the NGUI listeners and
 * registers an action pair with PresentsUI's "get all" list for this orientation; OnDestroy
 * removes the pair and rebuilds the grid. Both buttons first go through
 * NetworkChecker.CheckConnection. Each path then records the notification id in PresentsUI's
 * accept or cancel list, lowers the user's virality count and destroys the row after fadeTime. A
 * static flag shared by every row lets a get-all pass show the lost-lives confirmation only once.
 */
using UnityEngine;
using System;

public struct PresentsItemButtonsActions
{
	public PresentsItemButtonsActions(Action accept, Action acceptWithoutAlert)
	{
		acceptAction = accept;
		acceptWithoutAlertAction = acceptWithoutAlert;
	}
	
	public Action acceptAction
	{
		get;
		private set;
	}
	
	public Action acceptWithoutAlertAction
	{
		get;
		private set;
	}
}

public class PresentsItemButtonsController : MonoBehaviour 
{
	/// <summary>
	/// Used both as the slide tween's duration and as the destroy delay, so a row disappears as its
	/// slide ends.
	/// </summary>
	private const float fadeTime = 0.15f;

	[SerializeField]
	private bool isLandscape;

	[SerializeField]
	private GameObject acceptButton;

	[SerializeField]
	private GameObject cancelButton;

	private GameObject windowViewGameObject;

	private PresentsItemController presentController;
	private PresentsUI presentsUI;
	private PresentsItemButtonsActions buttonsActions;

	/// <summary>
	/// Static, so shared by all rows: AcceptForGetAll sets it when it opens the confirmation, and
	/// the dialog's callback clears it whatever the answer.
	/// </summary>
	private static bool alertIsShowing = false;
	
	private void Start () 
	{
		windowViewGameObject = transform.parent.gameObject;
		presentController = gameObject.GetComponentInParent<PresentsItemController>();
		presentsUI = GameObject.FindObjectOfType<PresentsUI>();

		UIEventListener.Get(acceptButton).onClick += OnAcceptClick;
		// Cancel listens to onPress and acts only on press down, not on release.
		UIEventListener.Get(cancelButton).onPress += OnCancelClick;

		Action accept = () => AcceptForGetAll();
		// ClickProcess(false) accepts the present without applying its drop; get-all runs this on
		// every row after the user confirms losing lives.
		Action acceptWithoutAlert = () => ClickProcess(false);
		buttonsActions = new PresentsItemButtonsActions(accept, acceptWithoutAlert);

		presentsUI.AddGetAllActionInList(isLandscape, buttonsActions);
	}

	private void OnAcceptClick(GameObject btn)
	{
		NetworkChecker.CheckConnection(Accept);
	}
	
	private void OnCancelClick(GameObject btn, bool isPressed)
	{
		if(isPressed == true)
		{
			NetworkChecker.CheckConnection(Cancel);
		}
	}
	
	private void Cancel()
	{
		presentsUI.cancelIds.Add(presentController.notificationID);
		Destroy(presentController.gameObject, fadeTime);
		
		DecreaseVirality();
	}
	
	private void Accept()
	{
		ViralityLibItem viralityLibItem = ViralityLibrary.instance.GetItem(presentController.viralityID);
		Action<bool> infoAction = (bool isOK) => 
		{
			if(isOK)
			{
				ClickProcess(false);
			}
		};

		// A present holding a lives drop while lives are full asks first; OK accepts without the
		// drop, and a refusal leaves the row untouched.
		if((viralityLibItem.drops.GetLivesItem() != null) && UserData.instance.life.isFull)
		{
			WindowsManager.instance.ShowConfirm(LocaleManager.instance.GetItem("gifts-lost-lives-title"), LocaleManager.instance.GetItem("gifts-lost-lives"), infoAction);
			
		} else
		{
			ClickProcess(true);
		}
	}

	/// <summary>
	/// Unlike Accept, a confirmed answer accepts every registered row of this orientation without
	/// drops. While the static flag is set, later rows that meet the same condition do nothing.
	/// </summary>
	private void AcceptForGetAll()
	{
		ViralityLibItem viralityLibItem = ViralityLibrary.instance.GetItem(presentController.viralityID);
		Action<bool> infoAction = (bool isOK) => 
		{
			if(isOK)
			{
				presentsUI.InvokeAcceptWithoutAlertActionsFromList(isLandscape);
			}

			alertIsShowing = false;
		};
		
		if((viralityLibItem.drops.GetLivesItem() != null) && UserData.instance.life.isFull)
		{
			if(alertIsShowing == false)
			{
				WindowsManager.instance.ShowConfirm(LocaleManager.instance.GetItem("gifts-lost-lives-title"), LocaleManager.instance.GetItem("gifts-lost-lives"), infoAction);
				alertIsShowing = true;
			}
			
		} else
		{
			ClickProcess(true, true);
		}
	}
	
	private void ClickProcess(bool needDrop=true, bool needOnceToAll=false)
	{
		ViralityLibItem viralityLibItem = ViralityLibrary.instance.GetItem(presentController.viralityID);
		Debug.Log("Virality ID:" + viralityLibItem.id);
		// For this virality id, an exceeded request limit disables every tagged accept button and
		// returns before anything is recorded, so the row stays. Otherwise a life is sent to the
		// friend and no local drop is applied.
		if (viralityLibItem.id == 1)
		{
			if (FriendsManager.CheckRequestLimitExceeded())
			{
				var acceptButtons = GameObject.FindGameObjectsWithTag("AcceptButtonsPR");
				foreach (var button in acceptButtons)
				{
					NguiHelper.setButtonEnabled(button.GetComponent<UIButton>(), false);
				}
				
				return;
			}
			TALTETRA.RequestVirality.GiveLife(presentController.friend_id, null);
			needDrop = false;
		}   
		
		if(needDrop == true)
		{
			// The last life drop in the list wins; if none exists, the index stays -1.
			int lifeDropIndex = -1;
			
			for(int i = 0; i < viralityLibItem.drops.items.Count; i++) 
			{
				var temp = viralityLibItem.drops.items[i] as LifeDropItem;
				if (temp != null)
				{
					lifeDropIndex = i;
				}
			}
			
			// The reward informer appears only when CurrentAction is 0. A single accept resets it
			// to 0, and get-all increments it, so later rows of one pass skip the informer.
			if(presentsUI.CurrentAction == 0)
			{
				int lifeDropCount = lifeDropIndex < 0 ? 0 : viralityLibItem.drops.items[lifeDropIndex].count;
				if(needOnceToAll == true && lifeDropIndex >= 0)
				{
					// The life drop count is raised to the get-all row count, capped at missing
					// lives, so one informer shows the total. Example: maxCount 5, count 2 gives
					// deltaLives 3; 4 rows cap to 3, while 2 rows show 2. The original count is
					// restored below.
					int deltaLives = UserData.instance.life.maxCount - UserData.instance.life.count;
					int currentGetAllCount = isLandscape ? presentsUI.landscapeGetAllActionList.Count : presentsUI.portraitGetAllActionList.Count;
					if (currentGetAllCount - deltaLives > 0) currentGetAllCount = deltaLives;
					viralityLibItem.drops.items[lifeDropIndex].count = currentGetAllCount;
				}
				
				if(viralityLibItem.drops.items != null && viralityLibItem.drops.items.Count > 0)
				{
					WindowsManager.instance.ShowRewardInformer(viralityLibItem.drops.items);
				}
				
				if(needOnceToAll == true && lifeDropIndex >= 0)
				{
					viralityLibItem.drops.items[lifeDropIndex].count = lifeDropCount;
				}
			}
			
			presentsUI.ApplyDrop(viralityLibItem, presentController.friend_id);
			
			if(needOnceToAll == false)
			{
				presentsUI.CurrentAction = 0;
			} else
			{
				presentsUI.CurrentAction++;
			}
		}

		LogTable.AddTransactionPlatformAction (viralityLibItem.id, true, presentController.friend_id, UserData.instance.socialID, "referrer");

		presentsUI.acceptIds.Add(presentController.notificationID);
		DecreaseVirality();

		// Slides the row horizontally to a fixed x, keeping its y, and destroys it when the slide
		// ends.
		TweenPosition.Begin(presentController.gameObject, fadeTime, new Vector3(-560, presentController.gameObject.transform.localPosition.y, 0f));
		Destroy(presentController.gameObject, fadeTime);
	}
	
	/// <summary>
	/// The count is floored at zero: a warning is logged instead of decrementing below it.
	/// </summary>
	public void DecreaseVirality()
	{
		if(UserData.instance.viralityCount > 0)
		{
			UserData.instance.viralityCount--;
			
		} else
		{
			Debug.LogWarning("Virality count less 0");
		}
	}
	
	private void Update()
	{
		// Once the present's time runs out, the row slides out, the grid is resorted from the
		// row's y and the parent object is destroyed after fadeTime.
		if (presentController.timeExpired)
		{
			TweenPosition.Begin(presentController.gameObject, fadeTime, new Vector3(-560, presentController.gameObject.transform.localPosition.y, 0f));
			presentsUI.ResortGrid(presentController.transform.localPosition.y);
			Destroy(transform.parent.gameObject, fadeTime);
		}
	}

	private void OnDestroy()
	{
		// Removes the same struct registered in Start, so get-all no longer invokes this destroyed
		// row.
		presentsUI.RemoveGetAllActionFromList(isLandscape, buttonsActions);
		presentsUI.RebuildGrid();
	}
}
