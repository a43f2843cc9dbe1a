/// <summary>
/// A kind of partner integration the map shows when it starts.
/// </summary>
public interface IIntegrationBase
{
    void ShowIntegrations();
}
