/*
 * Builds legend items for a line annotation overlay by handing the legend to the overlay view's
 * own generator when that view is an annotation overlay view.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LineAnnotationOverlayLegendItemsBuilder : _OverlayLegendItemsBuilder
    {
        public _LineAnnotationOverlayLegendItemsBuilder(ILineAnnotationDefinition definition)
            : base(definition)
        {
        }

        public override List<_ItemizedLegendItemDataModel> buildLegendItemDataModels(_OverlayItemizedLegendDataModel legend, IOverlayView overlayView)
        {
            if (overlayView is IAnnotationOverlayView)
            {
                return (overlayView as IAnnotationOverlayView)._generateLegendItems(legend);
            }
            // Any other view yields an empty list, never null.
            return new List<_ItemizedLegendItemDataModel>();
        }
    }
}
