/*
 * Base for builders that turn an overlay into itemized legend entries. It holds the overlay
 * definition given at construction, and subclasses read it back through _definition. Interface
 * queries are forwarded to that definition, so the builder answers for whatever the definition
 * supports.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _OverlayLegendItemsBuilder : IOverlayLegendItemsBuilder, IQueryInterface
    {
        private readonly IOverlayDefinition _overlayDefinition;

        public abstract List<_ItemizedLegendItemDataModel> buildLegendItemDataModels(
            _OverlayItemizedLegendDataModel legend, IOverlayView overlayView);

        protected IOverlayDefinition _definition()
        {
            return this._overlayDefinition;
        }

        public _OverlayLegendItemsBuilder(IOverlayDefinition definition)
        {
            this._overlayDefinition = definition;
        }

        /// <summary>
        /// Passes the query straight to the stored definition, and the result depends entirely on
        /// it.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            return _definition().queryInterface(name);
        }
    }
}
