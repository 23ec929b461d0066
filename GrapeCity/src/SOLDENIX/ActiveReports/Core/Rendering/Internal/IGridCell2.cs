/*
 * Grid cell with a size, row and column spans and an item; UpdateRowSpan yields a cell for a
 * changed row span.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IGridCell2<out T>
	{
		int Size { get; }

		int RowSpan { get; }

		int ColSpan { get; }

		object Item { get; }

		IGridCell2<T> UpdateRowSpan(int rowSpan);
	}
}
