using System.Collections.Generic;

/// <summary>
/// The live integrations of type "map": a button each in the map's integration grid.
/// </summary>
public class MapIntegrationsController : IIntegrationBase
{
    public const string TYPE = "map";

    private static MapIntegrationsController _instance;

    public static MapIntegrationsController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MapIntegrationsController();
            }
            return _instance;
        }
    }

    public void ShowIntegrations()
    {
        List<string> ids = IntegrationLibrary.instance.GetCurrentLiveIntegrations(TYPE).ConvertAll(item => item.integrationId);
        MapUI.instance.ShowIntegrationButtons(ids);
    }
}
