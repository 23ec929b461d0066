/*
 * Holds the two rectangles produced by a coordinate system layout, the logical plot rectangle and
 * the plot rectangle. Both are set once in the constructor and are read-only afterwards.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _CoordinateSystemLayoutResult : ICoordinateSystemLayoutResult
    {
        public _CoordinateSystemLayoutResult(IRectangle plotLogicRect, IRectangle plotRect)
        {
            _plotLogicRect = plotLogicRect;
            _plotRect = plotRect;
        }

        public IRectangle _plotLogicRect
        {
            get;
            private set;
        }
        public IRectangle _plotRect
        {
            get;
            private set;
        }
    }
}
