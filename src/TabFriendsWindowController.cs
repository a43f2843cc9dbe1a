/*
 * Drives a two-tab friends panel: one tab lists friends who already use the app, the other lists
 * the rest. When the window opens it waits for FriendsManager to load friends if needed, copies
 * both lists into local buffers, feeds them to the two scroll views and switches to the tab whose
 * toggle starts active. Each tab switch records openedTab, which SetCheckState then reads to fill
 * or clear that tab's selection set. Each switch also disables the other tab's collider until a
 * coroutine turns it back on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static TALTETRA.Server;

public class TabFriendsWindowController : PanelWindowController
{
    [SerializeField]
    TabFriendsOrientablePartView landscapeView;
    [SerializeField]
    TabFriendsOrientablePartView portraitView;

    [SerializeField]
    TabFriendsButtonsController buttonsController;

    [SerializeField]
    TabFriendsTabController allFriendsScrollViewController;
    
    [SerializeField]
    BoxCollider inGameFriendsCollider;

    [SerializeField]
    BoxCollider allFriendsCollider;

    [SerializeField]
    TabFriendsTabController inGameFriendsScrollViewController;

    [SerializeField]
    UIToggle inGameFriendsToggle;

    [SerializeField]
    UIToggle notGameFriendsToggle;

    /// <summary>
    /// Set to false by a switch to the in-game tab and to true by a switch to the other tab, so it
    /// follows the last switch rather than only the value passed to Load.
    /// </summary>
    public bool IsGive
    {
        get;
        private set;
    }

    public TabFriendsButtonsController ButtonsController
    {
        get
        {
            return buttonsController;
        }
    }

    /// <summary>
    /// Selection set for the non-app tab, keyed by SocialId with a false value; only the keys are
    /// read by the code here.
    /// </summary>
    public Hashtable allFriendsIDs = new Hashtable();

    public Hashtable AllFriendsIDs
    {
        get
        {
            return allFriendsIDs;
        }
    }

    /// <summary>
    /// Selection set for the in-game tab; FillInGameFriendsList keeps each SocialId in it at most
    /// once.
    /// </summary>
    public List<string> inGameFriendsIDs = new List<string>();

    List<BaseFriendData> allFriendsDataList = new List<BaseFriendData>();
    List<BaseFriendData> inGameFriendsDataList = new List<BaseFriendData>();

    /// <summary>
    /// NULL until the first tab switch; SetCheckState treats every value other than IN_APP, NULL
    /// included, as the non-app tab.
    /// </summary>
    public FriendDataType openedTab = FriendDataType.NULL;

    public List<string> InGameFriendsIDs
    {
        get
        {
            return inGameFriendsIDs;
        }
    }

    public TabFriendsOrientablePartView LandscapeView
    {
        get
        {
            return landscapeView;
        }
    }

    public TabFriendsOrientablePartView PortraitView
    {
        get
        {
            return portraitView;
        }
    }

    /// <summary>
    /// The handler is hooked before base.Start and Open, so a check-all toggle during opening
    /// already reaches SetCheckState.
    /// </summary>
    protected override void Start()
    {
        buttonsController.onCheckAllStateChange += SetCheckState;

        base.Start();
        Open(true);
    }

    /// <summary>
    /// Works only on the open tab's set: true clears it and refills it with every friend of that
    /// tab, false just empties it. Clearing first means a refill after the lists reload drops IDs
    /// of friends no longer present.
    /// </summary>
    void SetCheckState(bool state)
    {
        if (state)
        {
            if (openedTab == FriendDataType.IN_APP)
            {
                InGameFriendsIDs.Clear();
                FillInGameFriendsList();
            }
            else
            {
                AllFriendsIDs.Clear();
                FillAllFriendsList();
            }
        }
        else
        {
            if (openedTab == FriendDataType.IN_APP)
            {
                InGameFriendsIDs.Clear();
            }
            else
            {
                AllFriendsIDs.Clear();
            }
        }
    }

    void FillAllFriendsList()
    {
        foreach (BaseFriendData data in allFriendsDataList)
        {
            // Hashtable.Add throws on a key that is already present, so two entries with the same
            // SocialId would fail without this check.
            if (!AllFriendsIDs.ContainsKey(data.SocialId))
            {
                AllFriendsIDs.Add(data.SocialId, false);
            }
        }
    }

    void FillInGameFriendsList()
    {
        foreach (BaseFriendData data in inGameFriendsDataList)
        {
            if (!InGameFriendsIDs.Contains(data.SocialId))
            {
                InGameFriendsIDs.Add(data.SocialId);
            }
        }
    }

    /// <summary>
    /// Before the first open, the base behaviour is skipped: the animators restart, the panel is
    /// made fully visible and the window is marked opened, so later orientation changes go to the
    /// base class.
    /// </summary>
    protected override void OnOrientationChanged()
    {
        if (isOpened)
        {
            base.OnOrientationChanged();
        }
        else
        {
            Array.ForEach(animatorsList, f => f.Restart());

            changebaleObjectsPanel.alpha = 1;
            isOpened = true;
        }
    }

    /// <summary>
    /// The loading indicator is shown first. Friends are fetched only when FriendsManager has not
    /// loaded them yet, and the same action runs either right away or as the fetch callback.
    /// </summary>
    protected override void OnOpened()
    {
        base.OnOpened();

        WindowsManager.instance.ShowLoading();

        Action action = () =>
        {
            LoadScrollViews();
            SetCheckState(ButtonsController.isAllCheck);
        };

        // The check state is reapplied after the scroll views load, because the selection sets are
        // filled from the freshly copied lists.
        if(FriendsManager.AreFriendsLoaded == false)
        {
            FriendsManager.Get(true, action);
        }
        else
        {
            action();
        }
    }
    /// <summary>
    /// Both local lists are cleared before AddRange, so repeated calls replace their contents
    /// instead of appending duplicates.
    /// </summary>
    public void LoadScrollViews()
    {
        UserData.instance.InitializeViralityFriends(FriendsManager.nonAppFriendsList, FriendsManager.appFriendsList);

        inGameFriendsDataList.Clear();
        inGameFriendsDataList.AddRange(FriendsManager.appFriendsList);

        allFriendsDataList.Clear();
        allFriendsDataList.AddRange(FriendsManager.nonAppFriendsList);

        allFriendsScrollViewController.LoadItems(allFriendsDataList);
        inGameFriendsScrollViewController.LoadItems(inGameFriendsDataList);

        // Load sets the in-game toggle's startsActive, so after Load this picks the in-game tab;
        // if neither toggle starts active, no tab is switched and openedTab keeps its last value.
        if (inGameFriendsToggle.startsActive)
        {
            SwitchTabToInGameFriends();
        }
        else if (notGameFriendsToggle.startsActive)
        {
            SwitchTabToNotGameFriends();
        }
    }

    /// <summary>
    /// Empty on purpose: the base class repositioning is not run for this window.
    /// </summary>
    protected override void Reposition()
    {}

    /// <summary>
    /// Forces the in-game tab to be chosen on the next LoadScrollViews and hides the non-app tab's
    /// collider object; isInGameFriendsTab is not read.
    /// </summary>
    public void Load(bool isGive, bool isInGameFriendsTab)
    {
        IsGive = isGive;
        inGameFriendsToggle.startsActive = true;
        allFriendsCollider.gameObject.SetActive(false);
    }

    public void SwitchTab(bool isInGameFriendTab)
    {
        if (isInGameFriendTab)
        {
            SwitchTabToInGameFriends();
        }
        else
        {
            SwitchTabToNotGameFriends();
        }
    }

    public void SwitchTabToInGameFriends()
    {
        IsGive = false;
        // openedTab must be set before SetCheckState, since that method picks which selection set
        // to fill or clear from it.
        openedTab = FriendDataType.IN_APP;

        SetCheckState(ButtonsController.isAllCheck);

        
        allFriendsScrollViewController.TurnOffTab();
        // Refills the in-game list when it is empty, such as before LoadScrollViews has run; if
        // FriendsManager's list is empty too, the tab opens empty.
        if (inGameFriendsDataList.Count == 0)
        {
            inGameFriendsDataList.AddRange(FriendsManager.appFriendsList);
        }
        inGameFriendsScrollViewController.TurnOnTab(inGameFriendsDataList);
        // The non-app tab's collider stays off until TurnOnCollider re-enables it.
        allFriendsCollider.enabled = false;

        // Send, check-all and send-text controls appear in both orientation views only when
        // CheckFreebieRegisterDate returns true; the invite button is hidden on this tab in either
        // case.
        if (UserDataManager.CheckFreebieRegisterDate() == true)
        {
            landscapeView.SendBtn.SetActive(true);
            portraitView.SendBtn.SetActive(true);

            landscapeView.CheckAllBtn.SetActive(true);
            portraitView.CheckAllBtn.SetActive(true);

            landscapeView.SendText.SetActive(true);
            portraitView.SendText.SetActive(true);
        }
        else
        {
            landscapeView.SendBtn.SetActive(false);
            portraitView.SendBtn.SetActive(false);

            landscapeView.CheckAllBtn.SetActive(false);
            portraitView.CheckAllBtn.SetActive(false);

            landscapeView.SendText.SetActive(false);
            portraitView.SendText.SetActive(false);
        }
        
        landscapeView.InviteBtn.SetActive(false);
        portraitView.InviteBtn.SetActive(false);

        // A new coroutine starts on each switch, so quick switches can leave several running at
        // once.
        StartCoroutine(TurnOnCollider());
    }

    public void SwitchTabToNotGameFriends()
    {
        IsGive = true;
        openedTab = FriendDataType.NON_APP;

        SetCheckState(ButtonsController.isAllCheck);

        allFriendsScrollViewController.TurnOnTab(allFriendsDataList);
        inGameFriendsScrollViewController.TurnOffTab();
        inGameFriendsCollider.enabled = false;

        landscapeView.SendBtn.SetActive(false);
        portraitView.SendBtn.SetActive(false);

        landscapeView.InviteBtn.SetActive(true);
        portraitView.InviteBtn.SetActive(true);

        landscapeView.CheckAllBtn.SetActive(true);
        portraitView.CheckAllBtn.SetActive(true);

        landscapeView.SendText.SetActive(true);
        portraitView.SendText.SetActive(true);

        StartCoroutine(TurnOnCollider());
    }

    /// <summary>
    /// Three waits of splashDuration / 5 add up to three fifths of splashDuration; with a
    /// splashDuration of 5 the collider comes back after 3 seconds.
    /// </summary>
    protected IEnumerator TurnOnCollider()
    {
        yield return new WaitForSeconds(GlobalSceneManager.splashDuration / 5f);
        yield return new WaitForSeconds(GlobalSceneManager.splashDuration / 5f);
        yield return new WaitForSeconds(GlobalSceneManager.splashDuration / 5f);

        // openedTab is read after the wait, so after a quick switch back the collider enabled
        // belongs to the tab that was not open at that moment.
        if (openedTab == FriendDataType.IN_APP)
        {
            allFriendsCollider.enabled = true;
        }
        else
        {
            inGameFriendsCollider.enabled = true;
        }

    }
}
