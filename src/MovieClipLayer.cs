using System.Collections.Generic;

/// <summary>
/// The objects a clip has placed for one layer of its timeline, in the layer's order.
/// </summary>
public class MovieClipLayer
{
    public List<LayerObject> objects = new List<LayerObject>();
}
