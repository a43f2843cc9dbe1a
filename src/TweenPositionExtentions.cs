/// <summary>
/// Plays a position tween again from its start.
/// </summary>
public static class TweenPositionExtentions
{
    public static void Restart(this TweenPosition tween)
    {
        tween.ResetToBeginning();
        tween.PlayForward();
    }
}
