/// <summary>
/// A bubble around a gem: it takes one hit a layer and bursts when the last layer goes. A gem in
/// a bubble can neither be swapped nor matched.
/// </summary>
public class BubbleController
{
    public int layerCount { get; private set; }

    public BubbleController(int layerCount)
    {
        this.layerCount = layerCount;
    }

    /// <summary>
    /// Takes one layer off; true when the bubble bursts.
    /// </summary>
    public bool Hit()
    {
        layerCount--;
        return layerCount <= 0;
    }
}
