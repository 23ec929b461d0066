/*
 * Rectangle overlay definition with no logic of its own; it hands the plot definition and
 * rectangle option to the generic annotation overlay base.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _RectangleAnnotationDefinition : _BaseAnnotationOverlayDefinition<Options.IRectangleOverlayOption>
    {
        public _RectangleAnnotationDefinition(IPlotDefinition plotDefinition, Options.IRectangleOverlayOption option)
            : base(plotDefinition, option)
        {
        }
    }
}
