/*
 * Holds the symbol points of one series segment and exposes them as ISymbolPoint views through
 * ISeriesSegment, converting the stored list on each read.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _SeriesSegment<TSymbolPoint> : ISeriesSegment where TSymbolPoint : ISymbolPoint
	{
		private readonly List<TSymbolPoint> _symbolPointsList;

		public _SeriesSegment(List<TSymbolPoint> symbolPoints)
		{
			this._symbolPointsList = symbolPoints;
		}

		public List<ISymbolPoint> _pointViews => ArrayExtension.asArray<ISymbolPoint>(this._symbolPointsList);
	}
}
