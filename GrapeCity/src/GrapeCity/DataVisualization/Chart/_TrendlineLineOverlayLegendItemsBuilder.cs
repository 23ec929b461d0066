/*
 * Builds legend entries for a trendline overlay. It makes one entry for each cartesian item view
 * that has a legend and a label. All entries share one string formatting object built from the
 * plot's plugin collection.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.TypeScript.Functions;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TrendlineLineOverlayLegendItemsBuilder : _OverlayLegendItemsBuilder
    {
        public _TrendlineLineOverlayLegendItemsBuilder(ITrendlineDefinition definition)
            : base(definition)
        {

        }

        public override List<_ItemizedLegendItemDataModel> buildLegendItemDataModels(_OverlayItemizedLegendDataModel legend, IOverlayView overlayView)
        {
            // Overlay views of any other type get no entries.
            if (!(overlayView is _CartesianTrendlineOverlayView))
            {
                return new List<_ItemizedLegendItemDataModel>();
            }

            List<ITrendlineCartesianOverlayItemView> itemViews = ((_CartesianTrendlineOverlayView)overlayView)._itemViews().asArray<ITrendlineCartesianOverlayItemView>();

            IStringFormatting ruleStringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, legend._definition._plotDefinition._pluginCollection);

            List<_ItemizedLegendItemDataModel> legendItemDataModels = new List<_ItemizedLegendItemDataModel>();

            foreach (ITrendlineCartesianOverlayItemView view in itemViews)
            {
                if (!view._hasLegend())
                    continue;

                if (view._label() == null)
                    continue;

                // The label is passed as a callback, so the legend item reads view._label() when
                // it needs the text rather than storing it now. The foreach variable is captured
                // per iteration, so each callback reads its own view.
                legendItemDataModels.push(
                    new _ItemizedOverlayLegendItem(
                        legend,
                        () => view._label(),
                        view.getSymbol(),
                        ruleStringFormatting
                    )
                );
            }

            return legendItemDataModels;
        }
    }
}
