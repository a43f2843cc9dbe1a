/*
 * Manages one friends tab: it loads friends into the infinite list, shows or hides the tab, and
 * adapts the layout to orientation changes. Orientation events set 3 columns in landscape or 2 in
 * portrait on both the grid and the list populator, and they re-anchor the scroll panel. Every
 * change ends in ResetCoroutine, which relays the items out over time with the panel hidden and
 * then reveals it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class TabFriendsTabController : MonoBehaviour
{
    private const int COLUMN_COUNT_LANDSCAPE = 3;
    private const int COLUMN_COUNT_PORTRAIT = 2;

    [SerializeField] private TabFriendsInfiniteListPopulator infiniteList;
    [SerializeField] private OrientationController orientationController;
    [SerializeField] private UIGrid itemsGrid;
    [SerializeField] private UIScrollView scrollView;
    [SerializeField] private UIPanel scrollViewUIPanel;
    [SerializeField] private Transform portraitPanel;
    [SerializeField] private Transform landscapePanel;
    [SerializeField] private GameObject noFriendsMessage;

    private void Awake()
    {
        orientationController.ToLandscapeEvent += OnChangeOrientationToLandscape;
        orientationController.ToPortraitEvent += OnChangeOrientationToPortrait;
    }

    private void OnDestroy()
    {
        orientationController.ToLandscapeEvent -= OnChangeOrientationToLandscape;
        orientationController.ToPortraitEvent -= OnChangeOrientationToPortrait;
    }

    public void LoadItems(List<BaseFriendData> friendsList)
    {
        // The populator takes an ArrayList, so the typed list is copied into one.
        infiniteList.Load(new System.Collections.ArrayList(friendsList));
        StartCoroutine(ResetCoroutine());
    }

    public void TurnOnTab(List<BaseFriendData> friendsList)
    {
        // The empty message shows only over an empty list; TurnOffTab hides it too.
        if (friendsList.Count == 0)
        {
            noFriendsMessage.SetActive(true);
        }
        else
        {
            noFriendsMessage.SetActive(false);
        }
        // The loading overlay shown here is hidden at the end of ResetCoroutine.
        WindowsManager.instance.ShowLoading();
        itemsGrid.gameObject.SetActive(true);                
        StartCoroutine(ResetCoroutine());
    }

    public void TurnOffTab()
    {
        noFriendsMessage.SetActive(false);
        itemsGrid.gameObject.SetActive(false);
        scrollViewUIPanel.alpha = 0;
        // Stopping the coroutines keeps a pending reset from setting alpha back to 1 after the tab
        // is hidden.
        StopAllCoroutines();
    }

    private void OnChangeOrientationToLandscape(object sender, System.EventArgs e)
    {
        ChangeColumnCount(COLUMN_COUNT_LANDSCAPE);
        ChangeScrollViewAnchor(landscapePanel);
        StartCoroutine(ResetCoroutine());
    }

    private void OnChangeOrientationToPortrait(object sender, System.EventArgs e)
    {
        ChangeColumnCount(COLUMN_COUNT_PORTRAIT);
        ChangeScrollViewAnchor(portraitPanel);
        StartCoroutine(ResetCoroutine());
    }

    private void ChangeColumnCount(int columnCount)
    {
        // Set together so the grid and the populator lay items out with the same column count.
        itemsGrid.maxPerLine = columnCount;
        infiniteList.SetColumnCount(columnCount);
    }

    private void ChangeScrollViewAnchor(Transform target)
    {
        scrollViewUIPanel.bottomAnchor.target = target;
        // With relative value 1, the panel's bottom edge sits 10 units below the top edge of the
        // chosen panel; ResetAnchors and UpdateAnchors apply the new target at once.
        scrollViewUIPanel.bottomAnchor.Set(1, -10);
        scrollViewUIPanel.ResetAnchors();
        scrollViewUIPanel.UpdateAnchors();
    }

    private IEnumerator ResetCoroutine()
    {
        // The panel stays invisible while layout settles. Reset, reposition and scroll reset
        // repeat across delays of a half, a quarter and a quarter of splashDuration, so a
        // splashDuration of 2 reveals the panel after 1 + 0.5 + 0.5 = 2 seconds.
        scrollViewUIPanel.alpha = 0;
        infiniteList.Reset();        
        itemsGrid.Reposition();
        scrollView.ResetPosition();        
        yield return new WaitForSeconds(GlobalSceneManager.splashDuration / 2);
        infiniteList.Reset();
        itemsGrid.Reposition();
        scrollView.ResetPosition();
        yield return new WaitForSeconds(GlobalSceneManager.splashDuration / 4);
        itemsGrid.Reposition();
        scrollView.ResetPosition();
        infiniteList.LateReset();
        yield return new WaitForSeconds(GlobalSceneManager.splashDuration / 4);
        // Only an active grid is revealed, so a tab turned off meanwhile stays hidden; the loading
        // overlay is hidden either way.
        if (itemsGrid.gameObject.activeSelf)
        {
            scrollViewUIPanel.alpha = 1;
        }
        WindowsManager.instance.HideLoading();
    }
}
