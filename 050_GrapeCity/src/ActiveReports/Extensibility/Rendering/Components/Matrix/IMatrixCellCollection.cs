/*
 * Grid of matrix cells that can be enumerated or indexed by row then column, with row, column and
 * total counts.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix
{
	public interface IMatrixCellCollection : IEnumerable<IMatrixCell>
	{
		int RowCount { get; }
		int ColumnCount { get; }
		int Count { get; }
		IMatrixCell this[int row, int column] { get; }
	}
}
