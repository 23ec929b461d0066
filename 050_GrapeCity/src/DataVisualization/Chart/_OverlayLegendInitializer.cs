/*
 * Fills an overlay legend with items taken from the overlay views of the plot views the legend
 * finds related. _apply first goes through every such overlay view and initializes its style. It
 * then goes through them again to collect legend items, and sorts the items with the sorter last.
 * _setUp does nothing here.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _OverlayLegendInitializer : _ItemizedLegendInitializer<_OverlayItemizedLegendDataModel, ILegendDefinition>
    {
        public _OverlayLegendInitializer(IPlotAreaView plotAreaView, _OverlayItemizedLegendDataModel legend, ILegendDefinition definition) :
            base(plotAreaView, legend, definition)
        {
        }

        /// <summary>
        /// No setup step is needed, because all the work happens in _apply.
        /// </summary>
        protected override void _setUp()
        {
        }

        protected override void _apply()
        {
            foreach (var plotView in this._legend._findRelatedPlotViews(this._plotAreaView))
            {
                foreach (var overlayView in plotView._getOverlayViews())
                {
                    this._initializeOverlayView(overlayView);
                }
            }

            // This runs only after the loops above have initialized the style of each overlay
            // view.
            this._addLegendItems(this._plotAreaView);
            this._sortItemsBySorter(this._plotAreaView);
        }

        private void _initializeOverlayView(IOverlayView overlayView)
        {
            overlayView._initializeStyle();
        }


        private void _addLegendItems(IPlotAreaView plotAreaView)
        {
            foreach (var plotView in this._legend._findRelatedPlotViews(this._plotAreaView))
            {
                foreach (var overlayView in plotView._getOverlayViews())
                {
                    // An overlay whose queryInterface gives no IOverlayLegendItemsBuilder is
                    // skipped and adds no items.
                    var LegendItemsBuilder = overlayView.queryInterface("IOverlayLegendItemsBuilder") as IOverlayLegendItemsBuilder;

                    if (LegendItemsBuilder == null)
                    {
                        continue;
                    }

                    var overlayLegendItems = LegendItemsBuilder.buildLegendItemDataModels(this._legend, overlayView);
                    // Null or empty results are skipped; otherwise the whole list is pushed onto
                    // __items as an array.
                    if (overlayLegendItems != null && overlayLegendItems.Count > 0)
                    {
                        this._legend.__items.push(overlayLegendItems.toArray());
                    }
                }
            }
        }
    }
}
