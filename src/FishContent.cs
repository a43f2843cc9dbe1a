using UnityEngine;

/// <summary>
/// The pool of the clips of a fish of one colour, for the hungry cat.
/// </summary>
public class FishContent
{
    public FishContent(GameObject prefab, int id)
    {
        this.gemHelper = new MovieClipPoolHelper(prefab, "fish_" + id);
    }

    public MovieClipPoolHelper gemHelper { get; private set; }

    public void Clear()
    {
        this.gemHelper.Clear();
    }
}
