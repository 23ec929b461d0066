/*
 * Legend symbol for scatter series and the base of the line legend symbol. Its drawing is
 * inherited; before rendering, it merges the related series' style into its data point style,
 * except for Size legends. It also looks up the color shared by the item's related point views on
 * first request and keeps it.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianScatterLegendSymbolView : _LegendSymbolView, ICartesianLegendSymbolView, ILegendSymbolView
    {
        public _CartesianScatterLegendSymbolView(ILegendSymbolStyleBuilder styleBuilder = null) : base(_CartesianLegendSymbolColorBuilder._cartesianLegendSymbolColorBuilder(), styleBuilder)
        {
            return;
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

        public IColor _sameColor()
        {
            if (this._color == null)
            {
                this._color = _LegendUtility._getRelatedPointViewsColor(this);
            }
            return this._color;
        }

        private IColor _color;
    }
}
