using System;
using PFExtensions;

/// <summary>
/// The animations of a snitch's view: its jump to another cell, eating a gem, coming back to rest,
/// falling and the reaction to a tap. The view shows the current one in its sprite.
/// </summary>
public class SnitchViewState
{
    private const float EAT_TIME = 0.4f;

    private GemView view;

    /// <summary>
    /// Added to the snitch's sprite name: "_jump", "_eat", "_fall", "_click", or nothing at rest.
    /// </summary>
    public string suffix { get; private set; }

    public SnitchViewState(GemView view)
    {
        this.view = view;
        this.suffix = string.Empty;
    }

    public void Jump()
    {
        suffix = "_jump";
    }

    /// <summary>
    /// Plays the eating, then calls back.
    /// </summary>
    public void Eat(Action callback)
    {
        suffix = "_eat";
        view.Invoke(EAT_TIME, () =>
        {
            suffix = string.Empty;
            if (callback != null)
            {
                callback();
            }
        });
    }

    public void Restore()
    {
        suffix = string.Empty;
    }

    public void Fall()
    {
        suffix = "_fall";
    }

    public void Click()
    {
        suffix = "_click";
    }
}
