using UnityEngine;

/// <summary>
/// One piece on the board: its kind (a gem library item), its colour when it has one, and the
/// cell it stands in. Line gems know their direction, timer bombs their remaining turns, and a
/// gem caught in a bubble carries the bubble.
/// </summary>
public class GemData
{
    public CellData cell;

    public GemLibItem libItem { get; private set; }

    public ColorLibItem color { get; private set; }

    /// <summary>
    /// A line gem blasts its column when vertical, its row otherwise.
    /// </summary>
    public bool isVertical;

    /// <summary>
    /// Set while the gem is placed by the level fill or the generation; a generation restart
    /// clears it.
    /// </summary>
    public bool isFixed;

    /// <summary>
    /// The speed of the last fall, in pixels a frame; the next fall starts from it.
    /// </summary>
    public float fallSpeed;

    /// <summary>
    /// Turns left before a timer bomb blows.
    /// </summary>
    public int timerCount;

    public BubbleController bubble;

    /// <summary>
    /// The view that shows this gem now, or null while it has none.
    /// </summary>
    public GemView sprite;

    public GemData()
    {
    }

    public void Load(GemLibItem libItem, ColorLibItem color)
    {
        this.libItem = libItem;
        this.color = color;
        this.isVertical = false;
        this.fallSpeed = 0f;
    }

    public void LoadSimple(ColorLibItem color)
    {
        Load(GemLibrary.instance.simpleItem, color);
    }

    public void LoadMovableGarbage()
    {
        Load(GemLibrary.instance.movableGarbage, null);
    }

    public void LoadAntilineGarbage()
    {
        Load(GemLibrary.instance.antilineGarbage, null);
    }

    /// <summary>
    /// A layout entry gives the gem id (none for a simple gem), its colour and, for a line gem,
    /// its direction ("true" or "1").
    /// </summary>
    public void LoadFromCustomFillStruct(CustomFillColorStruct source)
    {
        GemLibItem item = source.gem > 0 ? GemLibrary.instance.GetItem(source.gem) : GemLibrary.instance.simpleItem;
        if (item == null)
        {
            item = GemLibrary.instance.simpleItem;
        }
        ColorLibItem itemColor = item.isColored ? ColorLibrary.instance.GetItem(source.color) : null;
        Load(item, itemColor);
        this.isVertical = source.isVerticalLine == "true" || source.isVerticalLine == "True" || source.isVerticalLine == "1";
    }

    /// <summary>
    /// Turns the gem into another kind, keeping its colour when the new kind is coloured.
    /// </summary>
    public void Transform(GemLibItem libItem, bool isVertical = false)
    {
        this.libItem = libItem;
        this.isVertical = isVertical;
        if (!libItem.isColored)
        {
            this.color = null;
        }
    }

    /// <summary>
    /// Changes the colour, for the chameleon cells and the portal colour converters.
    /// </summary>
    public void SetColor(ColorLibItem color)
    {
        this.color = color;
    }

    /// <summary>
    /// Cuts the gem off the board.
    /// </summary>
    public void Cleanup()
    {
        if (this.cell != null && this.cell.gem == this)
        {
            this.cell.gem = null;
        }
        this.cell = null;
        this.isFixed = false;
        this.fallSpeed = 0f;
    }

    public void RestoreFromSave(GemDataSaver save)
    {
        Load(save.libItem, save.color);
        this.isVertical = save.isVertical;
        this.timerCount = save.timerCount;
        this.bubble = save.bubbleLayerCount > 0 ? new BubbleController(save.bubbleLayerCount) : null;
    }
}
