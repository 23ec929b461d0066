/*
 * Defines an image annotation that adds nothing of its own: it passes the plot definition and
 * image overlay option straight to the shared overlay definition base.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ImageAnnotationDefinition : _BaseAnnotationOverlayDefinition<IImageOverlayOption>
    {
        public _ImageAnnotationDefinition(IPlotDefinition plotDefinition, IImageOverlayOption option)
            : base(plotDefinition, option)
        {

        }
    }

}
