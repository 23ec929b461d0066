/*
 * Scatter-style legend symbol drawn by the base legend symbol view with the cartesian color
 * builder and an optional style builder. Before drawing, _applyOther merges the related series
 * style into the symbol's data-point style unless the legend is a size legend, and _sameColor
 * lazily caches the color of related point views.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianScatterLegendSymbolView : _LegendSymbolView, ICartesianLegendSymbolView
    {
        private IColor cachedColor;

        public _CartesianScatterLegendSymbolView(ILegendSymbolStyleBuilder styleBuilder = null) : base(_CartesianLegendSymbolColorBuilder._cartesianLegendSymbolColorBuilder(), styleBuilder)
        {
        }

        protected override void _applyOther()
        {
            if (_LegendUtility._isType(this._legendItemView()._data._legend, Options.LegendType.Size))
            {
                return;
            }
            Options.ISeriesStyleOption options = _LegendUtility._getRelativedSeriesViewStyle(this);
            if (options == null)
            {
                return;
            }
            this._getDataPointStyleOption()._mergeDataPointStyleOption(options);
        }

        public IColor _sameColor()
        {
            // A null result is not kept, so the lookup repeats on each call until it yields a
            // color.
            if (this.cachedColor == null)
            {
                this.cachedColor = _LegendUtility._getRelatedPointViewsColor(this);
            }
            return this.cachedColor;
        }
    }
}
