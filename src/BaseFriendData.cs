using Newtonsoft.Json.Linq;

/// <summary>
/// A friend from the social platform, as its Graph entry gives it: id, names, picture and gender.
/// </summary>
public class BaseFriendData
{
    public string SocialId { get; protected set; }

    public string FirstName { get; protected set; }

    public string LastName { get; protected set; }

    public string AvatarUrl { get; protected set; }

    /// <summary>
    /// The gender as the platform names it ("male", "female"), for the {friend.sex:sex} macros.
    /// </summary>
    public string PlatformSex { get; protected set; }

    public BaseFriendData(JToken data)
    {
        SocialId = (string)data["id"];
        FirstName = (string)data["first_name"] ?? string.Empty;
        LastName = (string)data["last_name"] ?? string.Empty;
        PlatformSex = (string)data["gender"] ?? string.Empty;

        JToken picture = data.SelectToken("picture.data.url");
        AvatarUrl = picture != null ? (string)picture : string.Empty;
    }
}
