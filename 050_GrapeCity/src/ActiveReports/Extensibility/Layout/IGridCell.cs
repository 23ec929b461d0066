/*
 * Cell with row and column spans, a content area and effective borders.
 */
namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public interface IGridCell
	{
		int RowSpan { get; }

		int ColumnSpan { get; }

		ILayoutArea Content { get; }

		IBorders EffectiveBorders { get; }
	}
}
