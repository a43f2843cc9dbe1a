using Newtonsoft.Json.Linq;

/// <summary>
/// A friend who plays the game. The platform gives the profile and the devices; the game server
/// gives the level, the stars and whether the friend is online (FriendsManager.LoadFriends).
/// </summary>
public class FriendData : BaseFriendData
{
    /// <summary>
    /// False once a life was sent to this friend.
    /// </summary>
    public bool CanSendLife { get; set; }

    public int Level { get; set; }

    public int SumStars { get; set; }

    public bool IsOnline { get; set; }

    /// <summary>
    /// True when the platform lists a device of the friend that the game runs on.
    /// </summary>
    public bool HasMobile { get; set; }

    public FriendData(JToken data) : base(data)
    {
        CanSendLife = true;

        JToken devices = data["devices"];
        HasMobile = devices != null && devices.HasValues;
    }
}
