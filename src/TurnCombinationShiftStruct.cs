/// <summary>
/// Bundles two grid positions built from row and column arguments with a jagged integer array that
/// is stored as given.
/// </summary>
public class TurnCombinationShiftStruct
{
	public Cell mustHave;
	public Cell swappingCell;
	public int[][] needOne;

	public TurnCombinationShiftStruct(int mustHaveRow, int mustHaveCol, int swappingCellRow, int swappingCellCol, int[][] targetNeedOne)
	{
		mustHave = new Cell (mustHaveRow, mustHaveCol);
		swappingCell = new Cell (swappingCellRow, swappingCellCol);
        needOne = targetNeedOne;
    }
}
