using UnityEngine;

/// <summary>
/// The pools of the clips of the antiline garbage, which line blasts pass by: the piece and its blow.
/// </summary>
public class AntilineGarbageContent
{
    public AntilineGarbageContent()
    {
        GameObject prefab = Resources.Load<GameObject>("Gems/gems");
        this.gemHelper = new MovieClipPoolHelper(prefab, "antiline_garbage");
        this.blowHelper = new MovieClipPoolHelper(prefab, "antiline_garbage_blow");
    }

    public MovieClipPoolHelper gemHelper { get; private set; }
    public MovieClipPoolHelper blowHelper { get; private set; }

    public void Clear()
    {
        this.gemHelper.Clear();
        this.blowHelper.Clear();
    }
}
