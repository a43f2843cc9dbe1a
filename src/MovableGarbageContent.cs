using UnityEngine;

/// <summary>
/// The pools of the clips of the movable garbage, which falls with the gems and goes when a match is next to it: the piece and its blow.
/// </summary>
public class MovableGarbageContent
{
    public MovableGarbageContent()
    {
        GameObject prefab = Resources.Load<GameObject>("Gems/gems");
        this.gemHelper = new MovieClipPoolHelper(prefab, "movable_garbage");
        this.blowHelper = new MovieClipPoolHelper(prefab, "movable_garbage_blow");
    }

    public MovieClipPoolHelper gemHelper { get; private set; }
    public MovieClipPoolHelper blowHelper { get; private set; }

    public void Clear()
    {
        this.gemHelper.Clear();
        this.blowHelper.Clear();
    }
}
