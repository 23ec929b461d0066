/*
 * Handles empty color legend models. Setup does nothing, and apply only passes the plot area view
 * to the legend's adopter through the base class, so no symbol, color iterator or color provider
 * is requested.
 */
using IPoint = GrapeCity.DataVisualization.Chart._IPoint;
using GrapeCity.DataVisualization.TypeScript;
using IRectangle = GrapeCity.DataVisualization.Chart._IRectangle;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _EmptyLegendInitializer
    /// </summary>
    public class _EmptyLegendInitializer : _LegendInitializer<_EmptyColorLegendDataModel, ILegendDefinition>
    {
        /// <summary>
        /// _EmptyLegendInitializer
        /// </summary>
        /// <param name="plotAreaView"></param>
        /// <param name="legend"></param>
        /// <param name="definition"></param>
        public _EmptyLegendInitializer(IPlotAreaView plotAreaView, _EmptyColorLegendDataModel legend, ILegendDefinition definition) : base(plotAreaView, legend, definition)
        {
        }

        /// <summary>
        /// _setUp
        /// </summary>
        protected override void _setUp()
        {
        }

        /// <summary>
        /// _apply
        /// </summary>
        protected override void _apply()
        {
            // _adopterApply returns at once when the legend has no adopter, so for such a model
            // the whole initialization has no effect.
            this._adopterApply(this._plotAreaView);
        }

    }
}
