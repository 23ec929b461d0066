/*
 * A series segment holding a list of symbol points.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISeriesSegment
    {
        System.Collections.Generic.List<ISymbolPoint> _pointViews
        {
            get;
        }
    }
}
