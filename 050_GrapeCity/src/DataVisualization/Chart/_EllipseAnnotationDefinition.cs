/*
 * Ellipse annotation definition that adds nothing to the shared annotation base, passing plot
 * definition and ellipse option straight through.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;

    public class _EllipseAnnotationDefinition : _BaseAnnotationOverlayDefinition<IEllipseOverlayOption>
    {
        public _EllipseAnnotationDefinition(
            IPlotDefinition plotDefinition,
            IEllipseOverlayOption option
            ) : base(plotDefinition, option) { }
    }
}
