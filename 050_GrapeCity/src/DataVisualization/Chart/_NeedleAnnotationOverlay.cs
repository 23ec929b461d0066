/*
 * Connects needle-type line annotations to cartesian plots. The definition creates a needle
 * overlay view when the option type is "Needle", and queryInterface returns a legend items
 * builder. That builder asks an annotation overlay view for its legend items and otherwise returns
 * an empty list.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _NeedleAnnotationOverlayLegendItemsBuilder : _OverlayLegendItemsBuilder
    {
        public _NeedleAnnotationOverlayLegendItemsBuilder(_NeedleAnnotationOverlayDefinition definition) : base(definition)
        {
        }

        public override List<_ItemizedLegendItemDataModel> buildLegendItemDataModels(_OverlayItemizedLegendDataModel legend, IOverlayView overlayView)
        {
            // A view that does not implement IAnnotationOverlayView yields an empty list rather
            // than null.
            if (overlayView is IAnnotationOverlayView view)
            {
                return view._generateLegendItems(legend);
            }

            return new List<_ItemizedLegendItemDataModel>();
        }
    }

    public class _NeedleAnnotationOverlayDefinition : _LineAnnotationDefinition
    {
        public _NeedleAnnotationOverlayDefinition(IPlotDefinition plotDefinition, Options.INeedleOverlayOption option) : base(plotDefinition, option)
        {
        }

        public Options.INeedleOverlayOption _needleOverlayOption()
        {
            // Returns null if the stored option is not an INeedleOverlayOption.
            return this._option as Options.INeedleOverlayOption;
        }

        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            // Any type other than "Needle" produces no view.
            switch (this._needleOverlayOption().type)
            {
                case "Needle":

                    // This test runs before the ICartesianPlotView test, so a view matching both
                    // interfaces gets no overlay.
                    if (plotView is ITextCartesianPlotView)
                    {
                        return null;
                    }

                    if (plotView is ICartesianPlotView plotView1)
                    {
                        return new _NeedleCartesianLineCoordinateAnnotationOverlayView(plotView1, this);
                    }
                    break;

                default:
                    break;
            }
            return null;
        }

        public override IQueryInterface queryInterface(string name)
        {
            // Each query creates a new builder, and any other name returns null.
            switch (name)
            {
                case "IOverlayLegendItemsBuilder":
                    return new _NeedleAnnotationOverlayLegendItemsBuilder(this);
            }

            return null;
        }
    }

}
