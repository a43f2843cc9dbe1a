using System.Collections.Generic;

/// <summary>
/// The live integrations of type "book": a button each in the map's integration grid, which opens
/// the integration's book.
/// </summary>
public class BookIntegrationsController : IIntegrationBase
{
    public const string TYPE = "book";

    private static BookIntegrationsController _instance;

    public static BookIntegrationsController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new BookIntegrationsController();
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
