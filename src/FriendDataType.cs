/// <summary>
/// The friends window's tabs: friends who play the game and friends who do not.
/// </summary>
public enum FriendDataType
{
    NULL,
    IN_APP,
    NON_APP
}
