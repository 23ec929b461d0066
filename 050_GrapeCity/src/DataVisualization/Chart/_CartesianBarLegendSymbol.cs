/*
 * Bar legend symbol: a box symbol built with the cartesian color builder that, before drawing,
 * merges the related series' style into its own data-point style unless the legend is a size
 * legend, and lazily caches the color shared by its related point views.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianBarLegendSymbol : _BoxLegendSymbolView, ICartesianLegendSymbolView
    {
        private IColor cachedColor;

        public _CartesianBarLegendSymbol() : base(_CartesianLegendSymbolColorBuilder._cartesianLegendSymbolColorBuilder(), null)
        {
        }

        public IColor _sameColor()
        {
            // A null result is not cached, so it is looked up again on the next call.
            if (this.cachedColor == null)
            {
                this.cachedColor = _LegendUtility._getRelatedPointViewsColor(this);
            }
            return this.cachedColor;
        }

        protected override void _applyOther()
        {
            // Size legends keep their own style and take nothing from the series.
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
    }
}
