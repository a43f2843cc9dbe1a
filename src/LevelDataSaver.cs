/// <summary>
/// A snapshot of the board: every cell and every gem, with the counters their lists keep.
/// </summary>
public class LevelDataSaver
{
    public CellListDataSaver cells { get; private set; }

    public GemListDataSaver gems { get; private set; }

    public LevelDataSaver(LevelData level)
    {
        this.cells = new CellListDataSaver(level.cells.list);
        this.cells.shellCount = level.cells.shellCount;
        this.cells.currentChestCount = level.cells.currentChestCount;

        this.gems = new GemListDataSaver(level.gems.list);
        this.gems.runeCount = level.gems.runeCount;
        this.gems.coinCount = level.gems.coinCount;
        this.gems.clewCount = level.gems.clewCount;
        this.gems.birdCount = level.gems.birdCount;
        this.gems.timerBombCount = level.gems.timerBombCount;
        this.gems.fishCount = level.gems.fishCount;
    }
}
