/*
 * Xy coordinate system definition: passes the fixed type "Xy" and the xy plot location rule to the
 * base, together with the layout definition and the optional horizontal and vertical alignment.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _XyCoordinateSystemDefinition : GrapeCity.DataVisualization.Chart._BaseCoordinateSystemDefinition
    {
        public const string _type = "Xy";

        public _XyCoordinateSystemDefinition(GrapeCity.DataVisualization.Chart.IPlotListLayoutDefinition layoutDefinition, System.Nullable<GrapeCity.DataVisualization.Options.HAlign> hAlign, System.Nullable<GrapeCity.DataVisualization.Options.VAlign> vAlign) : base(layoutDefinition, _type, hAlign, vAlign, GrapeCity.DataVisualization.Chart._PlotLocationRules._xyPlotLocationRule)
        {
        }
    }
}
