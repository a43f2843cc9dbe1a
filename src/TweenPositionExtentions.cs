using UnityEngine;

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

    /// <summary>
    /// Moves the object by delta from where it is now.
    /// </summary>
    public static void AnimateFromCurrentPosition(this TweenPosition tween, Vector2 delta)
    {
        Vector3 current = tween.transform.localPosition;
        tween.from = current;
        tween.to = current + (Vector3)delta;
        tween.Restart();
    }

    /// <summary>
    /// Brings the object back to where it is now, from offset away, after delay.
    /// </summary>
    public static void AnimateToCurrentPosition(this TweenPosition tween, Vector2 offset, float delay, float duration)
    {
        Vector3 current = tween.transform.localPosition;
        tween.from = current + (Vector3)offset;
        tween.to = current;
        tween.delay = delay;
        tween.duration = duration;
        tween.Restart();
    }

    /// <summary>
    /// Puts the object where the tween ends, without playing it.
    /// </summary>
    public static void RewindToEnd(this TweenPosition tween)
    {
        tween.enabled = false;
        tween.transform.localPosition = tween.to;
    }
}
