/// <summary>
/// Grid row and column pair that converts to a row-major flat index.
/// </summary>
public class Cell
{
	public int row;
	public int col;

	public Cell(int row = 0, int col = 0)
	{
		this.row = row;
		this.col = col;
	}

	public int GetIndex(int colCount)
	{
		return col + colCount*row;
	}
}
