/*
 * Sets up a merged legend from a list of legend definitions. _init runs the subclass's _setUp and
 * then its _apply. The protected helpers give subclasses a legend symbol, a color iterator, a
 * color provider and an optional adopter hook, all taken from the first definition.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;


namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _MergedLegendInitializer<T, U> : ILegendInitializer where T : IMergedLegendDataModel where U : ILegendDefinition
    {
        protected readonly IPlotAreaView _plotAreaView;
        protected readonly T _mergedLegend;
        protected readonly List<U> _definitions;

        protected abstract void _setUp();

        protected abstract void _apply();

        public _MergedLegendInitializer(IPlotAreaView plotAreaView, T mergedLegend, List<U> definitions)
        {
            _plotAreaView = plotAreaView;
            _mergedLegend = mergedLegend;
            _definitions = definitions;
        }

        /// <summary>
        /// _setUp always runs before _apply, so a subclass's _apply sees whatever state its _setUp
        /// prepared.
        /// </summary>
        public void _init()
        {
            _setUp();
            _apply();
        }

        protected ILegendSymbolView _getLegendSymbol()
        {
            // Only the first definition is consulted, and its plot definition is passed back into
            // its own symbol builder.
            var definition = ArrayExtension.@get(_definitions, 0);
            return definition._plotDefinition._legendSymbolViewBuilder._buildLegendSymbolView(definition._plotDefinition);
        }

        protected void _adopterApply(IPlotAreaView plotAreaView)
        {
            var legend = _mergedLegend;
            // The adopter is optional; when it is null this method does nothing.
            if (legend._adopter != null)
            {
                legend._adopter._apply(plotAreaView, _mergedLegend);
            }
        }

        protected IColorIterator _getColorIterator(IPlotAreaView plotAreaView)
        {
            IColorIterator colorIterator = ArrayExtension.@get(_definitions, 0)._plotDefinition.colorIterator();
            // An iterator supplied by the first definition's plot wins, and the plot area's
            // iterator is used only when that call returns null.
            if (colorIterator == null)
            {
                colorIterator = plotAreaView._colorIterator;
            }

            return colorIterator;
        }

        protected IValueColorProvider _getColorProvider()
        {
            return ArrayExtension.@get(_definitions, 0)._plotDefinition._valueColorProvider;
        }
    }
}
