using System.Collections.Generic;
using System;
using static TALTETRA.Request;
using UnityEngine;

public class IntegrationButtonsGridController : MonoBehaviour
{
    #region FIELDS
    [SerializeField] GameObject _gridItemPrefab;

    private UIGrid _grid;
    #endregion

    #region METHODS
    /// <summary>
    /// Null or empty input returns before the grid is looked up or repositioned.
    /// </summary>
    public void Initialize(List<string> integrationIds)
    {
        if (integrationIds == null || integrationIds.Count <= 0)
            return;

        SetGrid();
        for (int i = 0; i < integrationIds.Count; i++)
        {
            // Integrations the user already has are skipped, except this one, which always gets a
            // button.
            if (!UserData.instance.integrations.Contains(integrationIds[i]) || integrationIds[i] == PFEvents.GALVEZA_INTEGRATION)
                CreateElement(integrationIds[i]);
        }

        _grid.Reposition();

    }

    void SetGrid()
    {
        if (_grid == null)
            _grid = GetComponent<UIGrid>();
    }

    void CreateElement(string integrationId)
    {
        GameObject item = NGUITools.AddChild(this.gameObject, _gridItemPrefab);
        item.name = _gridItemPrefab.name + " " + integrationId;
        var IntegrationButtonController = item.GetComponent<IntegrationButtonController>();
        if (IntegrationButtonController != null)
        {
            IntegrationButtonController.integrationTextId = integrationId;
        }

        // Counts each button created, so repeated Initialize calls count again.
        UserData.instance.integrationStatistics.integrationButtonShowCount++;
    }
    #endregion
}
