/// <summary>
/// The outcome of a request or invite for one recipient. friendId holds the recipient's name once
/// it is known, and is empty on a cancel or a failure.
/// </summary>
public class SocialResponse
{
    public string friendId;
    public SocialResponseState state;
}
