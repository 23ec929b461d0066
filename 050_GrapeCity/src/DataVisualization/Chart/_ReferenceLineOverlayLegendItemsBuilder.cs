/*
 * Builds the legend entries for a reference-line overlay: one entry for each item view that
 * reports a legend. All entries share one string formatter.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ReferenceLineOverlayLegendItemsBuilder : _OverlayLegendItemsBuilder
    {
        public _ReferenceLineOverlayLegendItemsBuilder(IReferenceLineDefinition definition) : base(definition)
        {
        }

        public override List<_ItemizedLegendItemDataModel> buildLegendItemDataModels(_OverlayItemizedLegendDataModel legend, IOverlayView overlayView)
        {
            List<_ItemizedLegendItemDataModel> dataModels = new List<_ItemizedLegendItemDataModel>();
            // Any other view type yields an empty list, not null.
            if (!(overlayView is _ReferenceLineCartesianOverlayView))
            {
                return dataModels;
            }
            List<IReferenceLineCartesianOverlayItemView> itemViews = (overlayView as _ReferenceLineCartesianOverlayView)._itemViews().asArray<IReferenceLineCartesianOverlayItemView>();
            // The formatter is built once from the default built-in builders and the plot's plugin
            // collection, then shared by every entry.
            IStringFormatting labelFormating = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, legend._definition._plotDefinition._pluginCollection);
            foreach (var item in itemViews)
            {
                if (item._hasLegend())
                {
                    // The label is passed as a delegate, so the legend reads it when it asks for
                    // it, not while the list is built. Items without a legend were already
                    // skipped.
                    dataModels.push(new _ItemizedLegendItemDataModel[] { new _ItemizedOverlayLegendItem(legend, () => item._getLegendLabel(), item.getSymbol(), labelFormating) });
                }
            }
            return dataModels;
        }
    }
}
