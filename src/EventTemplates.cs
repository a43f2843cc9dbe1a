/// <summary>
/// Delegate types shared by the game's events.
/// </summary>
public static class EventTemplates
{
    public delegate void VoidDelegate();
}
