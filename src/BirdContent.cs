using UnityEngine;

/// <summary>
/// The pool of the clips of a bird of one colour, flying away when it is matched.
/// </summary>
public class BirdContent
{
    public BirdContent(GameObject prefab, int id)
    {
        this.gemHelper = new MovieClipPoolHelper(prefab, "bird_" + id);
    }

    public MovieClipPoolHelper gemHelper { get; private set; }

    public void Clear()
    {
        this.gemHelper.Clear();
    }
}
