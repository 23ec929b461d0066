/*
 * Gives read-only indexed access to double values together with an offset and a count, per-row and
 * per-column hidden checks, and a read-only flag.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal interface IGridSource
	{
		int Offset { get; }
		int Count { get; }
		double this[int index] { get; }
		bool IsRowHidden(int row);
		bool IsColumnHidden(int column);
		bool IsReadOnly { get; }
	}
}
