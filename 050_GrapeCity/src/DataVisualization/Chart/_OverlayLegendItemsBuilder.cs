/*
 * Abstract base for overlay legend builders. It keeps the overlay definition given at
 * construction, hands it to subclasses through _definition, and leaves building the legend item
 * models to them.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _OverlayLegendItemsBuilder : IOverlayLegendItemsBuilder, IQueryInterface
    {
        readonly IOverlayDefinition _overlayDefinition;

        protected IOverlayDefinition _definition()
        {
            return this._overlayDefinition;
        }

        public _OverlayLegendItemsBuilder(IOverlayDefinition definition)
        {
            this._overlayDefinition = definition;
        }

        public abstract System.Collections.Generic.List<_ItemizedLegendItemDataModel> buildLegendItemDataModels(_OverlayItemizedLegendDataModel legend, IOverlayView overlayView);

        /// <summary>
        /// Interface queries are forwarded to the stored definition, so the builder answers
        /// whatever the definition answers.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            return this._definition().queryInterface(name);
        }
    }
}
