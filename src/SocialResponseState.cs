/// <summary>
/// How a request or invite ended for one recipient, as SocialResponse.state.
/// </summary>
public enum SocialResponseState
{
    Success,
    Cancel,
    Fail
}
