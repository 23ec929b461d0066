/*
 * Symbol drawn with two polyline shapes, exposed separately as plusLine1 and plusLine2.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IPlusSymbol : ISymbol
	{
		IPolylineShape plusLine1 { get; }
		IPolylineShape plusLine2 { get; }

	}
}
