/*
 * Base for a friends tab that shows an infinite list inside an NGUI grid and scroll view and
 * adapts to screen orientation. Awake and OnDestroy subscribe to and unsubscribe from the
 * orientation events. Those events set 3 columns in landscape or 2 in portrait, re-anchor the
 * scroll panel and rerun the reset. ResetCoroutine keeps the panel transparent while the list,
 * grid and scroll position are reset in several passes, then shows it and hides the loading
 * indicator that TurnOnTab shows.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public abstract class TabFriendsTabBaseController : MonoBehaviour {

    [SerializeField]
    protected TabFriendsInfiniteListPopulator infiniteList;
    [SerializeField]
    protected TabFriendsWindowController windowController;
    [SerializeField]
    OrientationController orientationController;

    [SerializeField] UIGrid itemsGrid;
    [SerializeField] UIScrollView scrollView;
    [SerializeField] UIPanel scrollViewUIPanel;
    [SerializeField] Transform portraitPanel;
    [SerializeField] Transform landscapePanel;

    private const int COLUMN_COUNT_LANDSCAPE = 3;
    private const int COLUMN_COUNT_PORTRAIT = 2;

    void Awake() {
        orientationController.ToLandscapeEvent += OnChangeOrientationToLandscape;
        orientationController.ToPortraitEvent += OnChangeOrientationToPortrait;
    }

    void OnDestroy() {
        orientationController.ToLandscapeEvent -= OnChangeOrientationToLandscape;
        orientationController.ToPortraitEvent -= OnChangeOrientationToPortrait;
    }

    public void TurnOnTab() {
        WindowsManager.instance.ShowLoading();
        itemsGrid.gameObject.SetActive(true);
        StartCoroutine(ResetCoroutine());
    }

    public void TurnOffTab() {
        itemsGrid.gameObject.SetActive(false);
        scrollViewUIPanel.alpha = 0f;
        // Stopping coroutines here ends any running reset before it can make the panel visible
        // again.
        StopAllCoroutines();
    }

    private void OnChangeOrientationToLandscape(object sender, EventArgs e) {
        ChangeColumnCount(COLUMN_COUNT_LANDSCAPE);
        ChangeScrollViewAnchor(landscapePanel);
        StartCoroutine(ResetCoroutine());
    }

    private void OnChangeOrientationToPortrait(object sender, EventArgs e) {
        ChangeColumnCount(COLUMN_COUNT_PORTRAIT);
        ChangeScrollViewAnchor(portraitPanel);
        StartCoroutine(ResetCoroutine());
    }

    /// <summary>
    /// The grid and the infinite list get the same count so that their layouts agree.
    /// </summary>
    private void ChangeColumnCount(int columnCount) {
        itemsGrid.maxPerLine = columnCount;
        infiniteList.SetColumnCount(columnCount);
    }

    private void ChangeScrollViewAnchor(Transform target) {
        // The panel's bottom edge is anchored to the target with relative 1 and absolute -10, and
        // the anchors are reset and updated so the change applies at once.
        scrollViewUIPanel.bottomAnchor.target = target;
        scrollViewUIPanel.bottomAnchor.Set(1f, -10f);
        scrollViewUIPanel.ResetAnchors();
        scrollViewUIPanel.UpdateAnchors();
    }

    protected System.Collections.IEnumerator ResetCoroutine()
    {
        scrollViewUIPanel.alpha = 0f;
        infiniteList.Reset();
        itemsGrid.Reposition();
        scrollView.ResetPosition();
       

        // The waits are a half, a quarter and a quarter of splashDuration, so with a
        // splashDuration of 1 the panel appears after 1 second in total.
        yield return new WaitForSeconds(GlobalSceneManager.splashDuration / 2);
        infiniteList.Reset();
        itemsGrid.Reposition();
        scrollView.ResetPosition();
        

        yield return new WaitForSeconds(GlobalSceneManager.splashDuration / 4);
        itemsGrid.Reposition();
        scrollView.ResetPosition();
        infiniteList.LateReset();
       

        yield return new WaitForSeconds(GlobalSceneManager.splashDuration / 4);
        // The panel becomes visible only if the grid is still active, while the loading indicator
        // is hidden either way.
        if (itemsGrid.gameObject.activeSelf)
        {
            scrollViewUIPanel.alpha = 1f;
        }
        WindowsManager.instance.HideLoading();
    }


    public abstract void LoadItems();
}
