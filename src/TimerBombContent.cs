using UnityEngine;

/// <summary>
/// The pool of the clips of a timer bomb of one colour.
/// </summary>
public class TimerBombContent
{
    public TimerBombContent(GameObject prefab, int id)
    {
        this.gemHelper = new MovieClipPoolHelper(prefab, "timerbomb_" + id);
    }

    public MovieClipPoolHelper gemHelper { get; private set; }

    public void Clear()
    {
        this.gemHelper.Clear();
    }
}
