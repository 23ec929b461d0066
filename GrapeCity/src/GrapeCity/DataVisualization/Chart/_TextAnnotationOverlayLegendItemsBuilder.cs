/*
 * Produces legend item data for a text annotation overlay by passing the legend model to the
 * overlay view when that view is an annotation view. Any other kind of view yields a new empty
 * list.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TextAnnotationOverlayLegendItemsBuilder : _OverlayLegendItemsBuilder
    {
        public _TextAnnotationOverlayLegendItemsBuilder(ITextAnnotationOverlayDefinition definition)
            : base(definition)
        {
        }

        public override List<_ItemizedLegendItemDataModel> buildLegendItemDataModels(
            _OverlayItemizedLegendDataModel legend,
            IOverlayView overlayView)
        {
            if (overlayView is IAnnotationOverlayView)
            {
                return (overlayView as IAnnotationOverlayView)._generateLegendItems(legend);
            }
            return new List<_ItemizedLegendItemDataModel>();
        }
    }
}
