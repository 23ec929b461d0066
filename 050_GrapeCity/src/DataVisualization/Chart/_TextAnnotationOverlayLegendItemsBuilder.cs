/*
 * Builds legend item models for a text annotation overlay by asking the overlay view to generate
 * them from the legend, and returns a new empty list when the view is not an
 * IAnnotationOverlayView, so such overlays add no legend items.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _TextAnnotationOverlayLegendItemsBuilder : _OverlayLegendItemsBuilder
    {
        public _TextAnnotationOverlayLegendItemsBuilder(ITextAnnotationOverlayDefinition definition)
            : base(definition)
        {
        }

        public override System.Collections.Generic.List<_ItemizedLegendItemDataModel> buildLegendItemDataModels(_OverlayItemizedLegendDataModel legend, IOverlayView overlayView)
        {
            if (overlayView is IAnnotationOverlayView)
            {
                return (overlayView as IAnnotationOverlayView)._generateLegendItems(legend);
            }
            else
            {
                return new System.Collections.Generic.List<_ItemizedLegendItemDataModel>();
            }
        }
    }
}
