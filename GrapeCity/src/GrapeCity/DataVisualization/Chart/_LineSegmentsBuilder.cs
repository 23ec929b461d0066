/*
 * Concrete segment builder for plain ISymbolPoint lines; the base class does the splitting and
 * this only wraps each run in a _LineSegment.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public class _LineSegmentsBuilder : _BaseLineSegmentsBuilder<ISymbolPoint, ILineSegment>
	{
		protected override ILineSegment _createLineSegment(List<ISymbolPoint> symbolPoints, ISymbolPoint prePoint, ISymbolPoint nextPoint, IStyle style)
		{
			return new _LineSegment<ISymbolPoint>(symbolPoints, prePoint, nextPoint, style);
		}
	}
}
