/// <summary>
/// A snapshot of one gem: its kind, colour and state, and the live cell it stood in, so the
/// saved board can be set up again on the same grid.
/// </summary>
public class GemDataSaver
{
    public CellData cell;
    public GemLibItem libItem;
    public ColorLibItem color;
    public bool isVertical;
    public int timerCount;
    public int bubbleLayerCount;

    public GemDataSaver(GemData gem)
    {
        this.cell = gem.cell;
        this.libItem = gem.libItem;
        this.color = gem.color;
        this.isVertical = gem.isVertical;
        this.timerCount = gem.timerCount;
        this.bubbleLayerCount = gem.bubble != null ? gem.bubble.layerCount : 0;
    }
}
