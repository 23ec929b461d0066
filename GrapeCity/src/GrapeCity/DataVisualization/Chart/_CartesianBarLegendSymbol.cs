/*
 * Legend symbol for bar series that draws the inherited square. Before rendering, it merges the
 * related series' style into its own data point style, except for Size legends. It looks up the
 * color shared by the item's related point views on first request and keeps it.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianBarLegendSymbol : _BoxLegendSymbolView, ICartesianLegendSymbolView, ILegendSymbolView
    {
        public _CartesianBarLegendSymbol() : base(_CartesianLegendSymbolColorBuilder._cartesianLegendSymbolColorBuilder(), null)
        {
            return;
        }

        public IColor _sameColor()
        {
            // A null lookup result is not kept, so the lookup repeats on later calls until it
            // returns a color.
            if (this._color == null)
            {
                this._color = _LegendUtility._getRelatedPointViewsColor(this);
            }
            return this._color;
        }

        protected override void _applyOther()
        {
            ISeriesStyleOption seriesStyle = null;
            if (_LegendUtility._isType(this._legendItemView()._data._legend, LegendType.Size))
            {
            }
            else
            {
                seriesStyle = _LegendUtility._getRelativedSeriesViewStyle(this);
                if (seriesStyle != null)
                {
                    _DataPointStyleOptionExtension._mergeDataPointStyleOption(this._getDataPointStyleOption(), seriesStyle);
                }
            }
            return;
        }

        private IColor _color;
    }
}
