/*
 * Ellipse annotation overlay that adds nothing to its base: view building, legend and query all
 * come from _BaseAnnotationOverlayDefinition.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _EllipseAnnotationDefinition : _BaseAnnotationOverlayDefinition<Options.IEllipseOverlayOption>
    {
        public _EllipseAnnotationDefinition(IPlotDefinition plotDefinition, Options.IEllipseOverlayOption option)
            : base(plotDefinition, option)
        {

        }
    }
}
