using UnityEngine;

/// <summary>
/// The pool of one rune's clips (the piece carried down to a receiver for the guide goal).
/// </summary>
public class RuneContent
{
    public RuneContent(GameObject prefab, string id)
    {
        this.gemHelper = new MovieClipPoolHelper(prefab, "rune_" + id);
    }

    public MovieClipPoolHelper gemHelper { get; private set; }

    public void Clear()
    {
        this.gemHelper.Clear();
    }
}
