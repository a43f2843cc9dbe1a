/*
 * Captures a save snapshot of a level's cells, wrapping each CellData in a CellDataSaver in list
 * order; the shell and chest counts are public fields that are assigned separately.
 */
using System.Collections.Generic;

public class CellListDataSaver {
    public CellListDataSaver(List<CellData> list) {
        this.savedList = new List<CellDataSaver>();
        foreach (var cellData in list) {
            CellDataSaver saver = new CellDataSaver(cellData);
            savedList.Add(saver);
        }
    }

    public List<CellDataSaver> savedList { get; private set; }
    public int shellCount;
    public int currentChestCount;
}
