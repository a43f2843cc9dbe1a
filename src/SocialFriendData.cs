using Newtonsoft.Json.Linq;

/// <summary>
/// A friend on the social platform who does not play the game yet: someone to invite.
/// </summary>
public class SocialFriendData : BaseFriendData
{
    public SocialFriendData(JToken data) : base(data)
    {
    }
}
