/*
 * Builds legend items for an annotation overlay by handing the work to the annotation view itself.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AnnotationOverlayLegendItemsBuilder : _OverlayLegendItemsBuilder
    {
        public _AnnotationOverlayLegendItemsBuilder(IAnnotationOverlayDefinition definition)
            : base(definition)
        {
        }

        public override List<_ItemizedLegendItemDataModel> buildLegendItemDataModels(_OverlayItemizedLegendDataModel legend, IOverlayView overlayView)
        {
            // Any view that is not an IAnnotationOverlayView yields null, not an empty list.
            if (overlayView is IAnnotationOverlayView)
            {
                return (overlayView as IAnnotationOverlayView)._generateLegendItems(legend);
            }
            return null;
        }
    }
}
