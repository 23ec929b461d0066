/*
 * Wraps a series' symbol points, set only by the constructor, and presents them as ISymbolPoint
 * views through _pointViews, using asArray to change the element type.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.TypeScript;
    public class _SeriesSegment<TSymbolPoint> : ISeriesSegment where TSymbolPoint : ISymbolPoint
    {
        private readonly List<TSymbolPoint> _symbolPoints;

        public _SeriesSegment(List<TSymbolPoint> symbolPoints)
        {
            this._symbolPoints = symbolPoints;
        }
        public List<ISymbolPoint> _pointViews
        {
            get
            {
                return this._symbolPoints.asArray<ISymbolPoint>() ;
            }
        }
    }
}
