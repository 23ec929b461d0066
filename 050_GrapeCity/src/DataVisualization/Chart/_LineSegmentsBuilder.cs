/*
 * Uses the inherited splitting logic and wraps each run of points, its outer neighbours and its
 * style in a plain _LineSegment.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _LineSegmentsBuilder : _BaseLineSegmentsBuilder<ISymbolPoint, ILineSegment>
	{
		protected override ILineSegment _createLineSegment(System.Collections.Generic.List<ISymbolPoint> symbolPoints, ISymbolPoint prePoint, ISymbolPoint nextPoint, IStyle style)
		{
			return new _LineSegment<ISymbolPoint>(symbolPoints, prePoint, nextPoint, style);
		}
	}
}
