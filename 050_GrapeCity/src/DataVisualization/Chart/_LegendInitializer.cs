/*
 * Abstract base for legend initializers. It stores the plot area view, legend model and definition
 * given at construction, and _init runs the subclass's _setUp and then its _apply. Its helpers
 * draw on the definition's plot definition for the legend symbol view, the color iterator and the
 * value color provider. _adopterApply forwards to the legend's adopter when there is one.
 */
using IPoint = GrapeCity.DataVisualization.Chart._IPoint;
using GrapeCity.DataVisualization.TypeScript;
using IRectangle = GrapeCity.DataVisualization.Chart._IRectangle;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _LegendInitializer
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="U"></typeparam>
    public abstract class _LegendInitializer<T, U> : ILegendInitializer where T : ISingleLegendDataModel where U : ILegendDefinition
    {

        /// <summary>
        /// These fields are readonly and set only in the constructor, so each initializer instance
        /// stays bound to one view, legend and definition.
        /// </summary>
        protected readonly IPlotAreaView _plotAreaView;
        protected readonly T _legend;

        protected readonly U _definition;

        /// <summary>
        /// _LegendInitializer
        /// </summary>
        /// <param name="plotAreaView"></param>
        /// <param name="legend"></param>
        /// <param name="definition"></param>
        public _LegendInitializer(IPlotAreaView plotAreaView, T legend, U definition)
        {
            this._plotAreaView = plotAreaView;
            this._legend = legend;
            this._definition = definition;
        }

        /// <summary>
        /// _setUp
        /// </summary>
        protected abstract void _setUp();
        /// <summary>
        /// _apply
        /// </summary>
        protected abstract void _apply();

        /// <summary>
        /// _init
        /// </summary>
        public void _init()
        {
            // Setup runs before apply, so state that a subclass prepares in _setUp is in place
            // when _apply runs.
            this._setUp();
            this._apply();
        }

        /// <summary>
        /// _getLegendSymbol
        /// </summary>
        /// <returns></returns>
        protected ILegendSymbolView _getLegendSymbol()
        {
            // The plot definition's own symbol builder is asked to build the symbol view for that
            // same plot definition.
            return this._definition._plotDefinition._legendSymbolViewBuilder._buildLegendSymbolView(this._definition._plotDefinition);
        }

        /// <summary>
        /// _adopterApply
        /// </summary>
        /// <param name="plotAreaView"></param>
        protected void _adopterApply(IPlotAreaView plotAreaView)
        {
            var legend = this._legend;
            // A legend without an adopter makes this a no-op. Otherwise the adopter gets the plot
            // area view passed in, which need not be the stored one, together with the stored
            // legend.
            if (legend._adopter == null)
            {
                return;
            }
            legend._adopter._apply(plotAreaView, this._legend);
        }

        /// <summary>
        /// _getColorIterator
        /// </summary>
        /// <param name="plotAreaView"></param>
        /// <returns></returns>
        protected IColorIterator _getColorIterator(IPlotAreaView plotAreaView)
        {
            var definition = this._definition;
            // The plot definition's own iterator takes precedence. The plot area view's iterator
            // is used only when that call returns null.
            IColorIterator iterator = definition._plotDefinition.colorIterator();
            if (iterator == null)
            {
                iterator = plotAreaView._colorIterator;
            }

            return iterator;
        }

        /// <summary>
        /// _getColorProvider
        /// </summary>
        /// <returns></returns>
        protected IValueColorProvider _getColorProvider()
        {
            var definition = this._definition;
            // The provider is returned as stored. Unlike the color iterator, it gets no fallback
            // from the plot area view.
            return definition._plotDefinition._valueColorProvider;
        }


    }
}
