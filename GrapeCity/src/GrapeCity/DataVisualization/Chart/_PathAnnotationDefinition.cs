/*
 * Declares the definition type for a path annotation overlay; its constructor only forwards the
 * plot definition and option to the base class.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PathAnnotationDefinition : _BaseAnnotationOverlayDefinition<IPathAnnotationOption>
    {
        public _PathAnnotationDefinition(IPlotDefinition plotDefinition, IPathAnnotationOption option)
            : base(plotDefinition, option)
        {
        }
    }
}
