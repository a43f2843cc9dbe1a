using System.Collections.Generic;
using System;
using static TALTETRA.Request;
using UnityEngine;

/// <summary>
/// Hosts landscape and portrait news views and initialises both with the same case so either
/// orientation shows the same page.
/// </summary>
public class IntegrationNewsViewController : OrientableWindowController
{
    private IntegrationNewsController viewLandscape;
    private IntegrationNewsController viewPortrait;
    private Action _onCloseDelegate;

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// For the one special integration the case comes from where the window was opened; for others
    /// caseID stays 0.
    /// </summary>
    public void Load(string integrationTextId, int from, Action onCloseDelegate = null)
    {
        SetView();
        SetButtons();
        _onCloseDelegate = onCloseDelegate;
        IntegrationsManager.Instance.SetCurrentIntegration(integrationTextId);
        int caseID = 0;
        if (integrationTextId == PFEvents.GALVEZA_INTEGRATION)
        {
            // The button opens the start page if the user lacks the integration, else the finish
            // page.
            if (from == IntegrationsManager.SHOW_FROM_BUTTON)
            {
                //условие страницы, которая открывается при нажатии на кнопку интеграции
                if (!UserData.instance.integrations.Contains(integrationTextId))
                {
                    UserData.instance.integrationStatistics.AddPopupStatistic(1, true, false);
                    caseID = 1;
                }
                else
                {
                    UserData.instance.integrationStatistics.AddPopupStatistic(2, true, false);
                    caseID = 2;
                }
            }
            else if (from == IntegrationsManager.SHOW_FROM_COMPLETE)
            {
                UserData.instance.integrationStatistics.AddPopupStatistic(3, true, false);
                caseID = 3;
            }
            else if (from == IntegrationsManager.SHOW_FROM_ADVERTISING_MAP)
            {
                UserData.instance.integrationStatistics.AddPopupStatistic(2, true, false);
                caseID = 2;
            }
            else
            {
                // From any other source, a single level with statistics in the integration zone
                // picks the finish page.
                bool anyLevelFinished = false;
                List<int> levelsList = IntegrationLibrary.instance.GetZoneLevels(IntegrationLibrary.instance.GetIntegrationByTextId(integrationTextId).zoneId);
                foreach (var item in levelsList)
                {
                    var levelStatistics = UserData.instance.levelStatistics.GetStatistics(item);
                    if (levelStatistics != null)
                    {
                        anyLevelFinished = true;
                        break;
                    }
                }
                if (!anyLevelFinished)
                {
                    UserData.instance.integrationStatistics.AddPopupStatistic(1, true, false);
                    caseID = 1;
                }
                else
                {
                    UserData.instance.integrationStatistics.AddPopupStatistic(2, true, false);
                    caseID = 2;
                }
            }
            // Logged only for the special integration, when the window is shown.
            TALTETRA.RequestLog.Advertising(IntegrationsManager.Instance.currentIntegration.id, (respone, text) => { });

            viewLandscape.Init(integrationTextId, "landscape", navigateToUrl, caseID);
            viewPortrait.Init(integrationTextId, "portrait", navigateToUrl, caseID);
        }
        else
        {
            viewLandscape.Init(integrationTextId, "landscape", navigateToUrl, caseID);
            viewPortrait.Init(integrationTextId, "portrait", navigateToUrl, caseID);
        }
        Open();
    }

    void SetView()
    {
        viewLandscape = uiLandscape.GetComponent<IntegrationNewsController>();
        viewPortrait = uiPortrait.GetComponent<IntegrationNewsController>();
    }

    void SetButtons()
    {
        // Handlers are added on each Load, so loading twice calls Close more than once per click.
        UIEventListener.Get(viewLandscape._closeBtn.gameObject).onClick += OnCloseBtnClick;
        UIEventListener.Get(viewPortrait._closeBtn.gameObject).onClick += OnCloseBtnClick;
    }

    protected override void OnDestroy()
    {
        UIEventListener.Get(viewLandscape._closeBtn.gameObject).onClick -= OnCloseBtnClick;
        UIEventListener.Get(viewPortrait._closeBtn.gameObject).onClick -= OnCloseBtnClick;
    }

    void OnCloseBtnClick(GameObject btn)
    {
        Close();
        // Calls the base OnClosed directly after Close, then notifies the caller.
        base.OnClosed();
        if (_onCloseDelegate != null)
            _onCloseDelegate();
    }

    /// <summary>
    /// The case id is ignored; every case opens the same shop link.
    /// </summary>
    void navigateToUrl(int caseId)
    {
        string url = "https://shop.example/index.php?&lang=ru&__promo=PROMO_ID";
        url += "&utm_source=mobile&utm_campaign=indikot_android";

        Application.OpenURL(url);
        Close();
    }
}
