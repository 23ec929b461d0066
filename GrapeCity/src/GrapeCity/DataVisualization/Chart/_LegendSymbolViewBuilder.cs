/*
 * Creates legend symbol views bound to a plot definition. It also exposes a comparer for plot
 * config options, built from the two display flags passed to the constructor, for callers that
 * group plots into legend entries.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Options;
    using System.Diagnostics.CodeAnalysis;

    /// @internal
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [SuppressMessage("ReSharper", "PossiblyImpureMethodCallOnReadonlyVariable")]
    public class _LegendSymbolViewBuilder :
        ILegendSymbolViewBuilder
    {
        private IEqualityComparer<IPlotConfigOption> plotConfigOptionUsageEqualityComparer;

        /// <summary>
        /// Both flags only configure the `PlotConfigComparer`. By default symbols are hidden and
        /// the symbol style is used.
        /// </summary>
        public _LegendSymbolViewBuilder(bool showSymbols = false, bool useSymbolStyle = true)
        {
            this._plotConfigOptionUsageEqualityComparer = new PlotConfigComparer(
                showSymbols,
                useSymbolStyle
            );
        }

        /// <summary>
        /// The setter is private, so the comparer chosen in the constructor cannot be replaced from
        /// outside.
        /// </summary>
        public IEqualityComparer<IPlotConfigOption> _plotConfigOptionUsageEqualityComparer
        {
            get { return this.plotConfigOptionUsageEqualityComparer; }
            private set { this.plotConfigOptionUsageEqualityComparer = value; }
        }

        /// <summary>
        /// Creates a view with both constructor arguments null, then attaches the plot definition.
        /// Each call returns a new view.
        /// </summary>
        public virtual ILegendSymbolView _buildLegendSymbolView(IPlotDefinition plotDefinition)
        {
            var result = new _LegendSymbolView(
                null,
                null
            );

            result._setPlotDefinition(
                plotDefinition
            );

            return result;
        }
    }
}
