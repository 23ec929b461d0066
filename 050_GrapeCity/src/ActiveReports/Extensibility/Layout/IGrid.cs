/*
 * Grid of rows and columns whose cells are fetched by position.
 */
namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public interface IGrid
	{
		int Rows { get; }

		int Columns { get; }

		IGridCell GetCellAt(int row, int column);
	}
}
