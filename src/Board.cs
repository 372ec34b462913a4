/// <summary>
/// The cells of a level's board, row by row from the top: the tile on each cell, or null for an
/// empty one.
/// </summary>
public class Board
{
	private readonly TileController[,] m_cells;

	public Board(int width, int height)
	{
		Width = width;
		Height = height;
		m_cells = new TileController[height, width];
	}

	public int Width { get; private set; }

	public int Height { get; private set; }

	public TileController this[int row, int column]
	{
		get { return m_cells[row, column]; }
		set { m_cells[row, column] = value; }
	}
}
