/*
 * An area legend symbol for cartesian plots whose symbol visibility can follow the related series.
 * _applyOther merges that series' style into the symbol's data point style and records its symbols
 * flag, which _showSymbol then prefers over the constructor value. The colour shared by related
 * point views is looked up once and cached.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianAreaLegendSymbolView : _AreaLegendSymbolView, ICartesianLegendSymbolView
    {
        private IColor _sameColor_i;
        private System.Nullable<bool> _symbol = null;

        public _CartesianAreaLegendSymbolView(bool symbols) : base(symbols, _CartesianLegendSymbolColorBuilder._cartesianLegendSymbolColorBuilder(), _CartesianAreaLegendSymbolStyleBuilder._cartesianAreaLegendSymbolStyleBuilder())
        {
        }

        protected override void _applyOther()
        {
            // The flag is reset first, so Size legends or a missing series style fall back to the
            // constructor's flag.
            this._symbol = null;
            if (_LegendUtility._isType(this._legendItemView()._data._legend, GrapeCity.DataVisualization.Options.LegendType.Size)) {
                return;
            }

            var relativedSeriesViewStyle = _LegendUtility._getRelativedSeriesViewStyle(this);
            if (relativedSeriesViewStyle == null) {
                return;
            }

            _DataPointStyleOptionExtension._mergeDataPointStyleOption(this._getDataPointStyleOption(), relativedSeriesViewStyle);
            this._symbol = relativedSeriesViewStyle.symbols;
        }

        public override bool _showSymbol()
        {
            if (!this._symbol.HasValue) return base._showSymbol();
            return this._symbol.Value;
        }

        public IColor _sameColor()
        {
            // The colour is cached on the first non-null result; a null result is looked up again
            // on the next call.
            if (this._sameColor_i == null)
                this._sameColor_i = _LegendUtility._getRelatedPointViewsColor(this);
            return this._sameColor_i;
        }
    }
}
