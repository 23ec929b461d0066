/*
 * Legend builder for error bar overlays that adds no legend entries: buildLegendItemDataModels
 * returns a new empty list each time.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _ErrorBarLegendItemsBuilder : _OverlayLegendItemsBuilder
    {
        /// <summary>
        /// The as cast yields null when the stored definition is not an IErrorBarOverlayDefinition.
        /// </summary>
        protected IErrorBarOverlayDefinition _erroBarDefinition()
        {
            return this._definition() as IErrorBarOverlayDefinition;
        }

        public _ErrorBarLegendItemsBuilder(IErrorBarOverlayDefinition definition) : base(definition)
        {
        }

        public override System.Collections.Generic.List<_ItemizedLegendItemDataModel> buildLegendItemDataModels(_OverlayItemizedLegendDataModel legend, IOverlayView overlayView)
        {
            return new System.Collections.Generic.List<_ItemizedLegendItemDataModel>();
        }
    }
}
