/*
 * Gives error-bar overlays an itemized-legend builder that adds no entries of its own. The
 * definition it receives is kept by the base class.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ErrorBarLegendItemsBuilder : _OverlayLegendItemsBuilder
    {
        /// <summary>
        /// Uses an "as" cast, so this yields null if the stored definition is not an
        /// IErrorBarOverlayDefinition.
        /// </summary>
        protected IErrorBarOverlayDefinition _erroBarDefinition()
        {
            return _definition() as IErrorBarOverlayDefinition;
        }

        public _ErrorBarLegendItemsBuilder(IErrorBarOverlayDefinition definition) : base(definition)
        {

        }

        /// <summary>
        /// Always returns a new empty list, whatever legend or overlay view is passed in.
        /// </summary>
        public override List<_ItemizedLegendItemDataModel> buildLegendItemDataModels(_OverlayItemizedLegendDataModel legend, IOverlayView overlayView)
        {
            return new List<_ItemizedLegendItemDataModel>();
        }
    }
}
