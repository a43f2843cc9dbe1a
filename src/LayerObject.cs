using UnityEngine;

/// <summary>
/// An object a clip has placed on a layer: a sprite (mc is null) or a nested clip (mc is the clip on go).
/// </summary>
public class LayerObject
{
    public GameObject go;
    public MovieClip mc;
    public LibraryPlacement placement;
}
