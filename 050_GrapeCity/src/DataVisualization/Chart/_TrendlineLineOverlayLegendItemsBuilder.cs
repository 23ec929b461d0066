/*
 * Builds legend entries for a trendline overlay, but only when the view is a
 * _CartesianTrendlineOverlayView; any other view gets an empty list. It adds one legend item for
 * each item view that has a label and has its legend enabled. All the items share one string
 * formatting built from the plot's plugin collection.
 */
using System.Collections.Generic;
using static GrapeCity.DataVisualization.TypeScript.ArrayExtension;
using static GrapeCity.DataVisualization.TypeScript.JsExtension;
namespace GrapeCity.DataVisualization.Chart
{
    public class _TrendlineLineOverlayLegendItemsBuilder : _OverlayLegendItemsBuilder
    {
        public _TrendlineLineOverlayLegendItemsBuilder(ITrendlineDefinition definition) : base(definition)
        {
        }

        public override List<_ItemizedLegendItemDataModel> buildLegendItemDataModels(_OverlayItemizedLegendDataModel legend, IOverlayView overlayView)
        {
            var result = new List<_ItemizedLegendItemDataModel>();
            if (!(overlayView is _CartesianTrendlineOverlayView))
            {
                return result;
            }

            List<ITrendlineCartesianOverlayItemView> itemViewsTemp = (overlayView as _CartesianTrendlineOverlayView)._itemViews().asArray();

            // Built once, before the loop, and shared by every legend item.
            IStringFormatting formating = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, legend._definition._plotDefinition._pluginCollection);

            foreach (var itemView in itemViewsTemp)
            {
                if (itemView._label() == null) continue;
                if (!itemView._hasLegend()) continue;
                // The label is passed as a lambda, so it is read whenever the legend item calls it
                // rather than captured here.
                push(result, 
                    new _ItemizedOverlayLegendItem(legend, () => itemView._label(), itemView.getSymbol(), formating));
            }
            return result;
        }
    }
}
