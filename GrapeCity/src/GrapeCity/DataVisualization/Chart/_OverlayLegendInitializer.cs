/*
 * Fills an overlay legend with items. Apply first initializes the style of every overlay view on
 * each plot view related to the legend. A second pass asks each of those overlays for a legend
 * items builder and adds the items it returns to the legend. The items are then sorted. Setup does
 * nothing.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _OverlayLegendInitializer : _ItemizedLegendInitializer<_OverlayItemizedLegendDataModel, ILegendDefinition>
    {
        public _OverlayLegendInitializer(IPlotAreaView plotAreaView, _OverlayItemizedLegendDataModel legend, ILegendDefinition definition) : base(plotAreaView, legend, definition)
        {
        }

        protected override void _setUp()
        {
        }

        protected override void _apply()
        {
            // Every overlay style is initialized in this pass before the item-building pass below
            // starts.
            foreach (var plotView in this._legend._findRelatedPlotViews(this._plotAreaView))
            {
                foreach (var overlayView in plotView._getOverlayViews())
                {
                    this._applySetupSingleOverlayView(overlayView);
                }
            }

            this._applySetupPlotArea(this._plotAreaView);
            this._sortItemsBySorter(this._plotAreaView);
        }

        private void _applySetupSingleOverlayView(IOverlayView overlayView)
        {
            overlayView._initializeStyle();
        }

        private void _applySetupPlotArea(IPlotAreaView plotArea)
        {
            foreach (var plotView in this._legend._findRelatedPlotViews(this._plotAreaView))
            {
                foreach (var overlayView in plotView._getOverlayViews())
                {
                    // Overlays that do not expose this builder interface yield null here and add
                    // no items.
                    var overlayLegendItemsBuilder = overlayView.queryInterface("IOverlayLegendItemsBuilder") as IOverlayLegendItemsBuilder;
                    var items = overlayLegendItemsBuilder?.buildLegendItemDataModels(this._legend, overlayView);

                    // Only overlays that built at least one item add to the legend's item list.
                    if (items != null && items.Count > 0)
                    {
                        this._legend.__items.push(items.toArray());
                    }
                }
            }
        }
    }
}
