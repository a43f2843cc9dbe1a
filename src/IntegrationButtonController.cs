using UnityEngine;

/// <summary>
/// A button of the map's integration grid: a map integration opens its news window, any other its
/// book.
/// </summary>
public class IntegrationButtonController : MonoBehaviour
{
    #region Fields
    public string integrationTextId;
    #endregion

    #region Methods
    private void OnClick()
    {
        IntegrationLibItem integration = IntegrationLibrary.instance.GetIntegrationByTextId(integrationTextId);
        if (integration == null)
        {
            return;
        }

        if (integration.type == MapIntegrationsController.TYPE)
        {
            MapUI.instance.ShowIntegrationNews(integrationTextId, IntegrationsManager.SHOW_FROM_BUTTON);
        }
        else
        {
            MapUI.instance.ShowIntegrationBook(integrationTextId);
        }
    }
    #endregion
}
