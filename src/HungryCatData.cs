/// <summary>
/// The hungry cat: the cell it sits on and how many fish it has eaten of the ones it wants (a
/// phase a fish).
/// </summary>
public class HungryCatData
{
    public CellData cell { get; private set; }

    public int phaseCount { get; private set; }

    public int phase { get; private set; }

    public HungryCatData(CellData cell, int phaseCount)
    {
        this.cell = cell;
        this.phaseCount = phaseCount;
    }

    public void Feed()
    {
        if (phase < phaseCount)
        {
            phase++;
        }
    }
}
