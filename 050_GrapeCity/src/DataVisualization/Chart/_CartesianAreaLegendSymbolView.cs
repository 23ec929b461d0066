/*
 * A cartesian variant of the area legend symbol, wired to the cartesian colour builder and the
 * cartesian area style builder. Whether a symbol is drawn is decided on each apply pass.
 * `_applyOther` copies the related series style's symbols setting into a nullable field. When no
 * such style is found, the flag passed to the constructor and held by the base class applies
 * instead.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    #region ClassDeclaration

    public class _CartesianAreaLegendSymbolView : _AreaLegendSymbolView, ICartesianLegendSymbolView
    {
        #region CommonFields

        private IColor _sameColor_;

        private bool? _showSymbol_;

        #endregion

        #region CommonMethods

        public override bool _showSymbol()
        {
            if (!this._showSymbol_.HasValue)
                return base._showSymbol();
            return this._showSymbol_.Value;
        }

        /// <summary>
        /// Lazily caches the related point views' colour. A null result is not cached, so it is
        /// looked up again on the next call.
        /// </summary>
        public IColor _sameColor()
        {
            if (this._sameColor_ == null)
                this._sameColor_ = _LegendUtility._getRelatedPointViewsColor(this);
            return _sameColor_;
        }

        #endregion

        #region ClassConstructorSplitter

        public _CartesianAreaLegendSymbolView(bool symbols) : base(symbols, _CartesianLegendSymbolColorBuilder._cartesianLegendSymbolColorBuilder(), _CartesianAreaLegendSymbolStyleBuilder._cartesianAreaLegendSymbolStyleBuilder())
        {
        }

        #endregion

        #region ClassMethodDeclareSplitter

        protected override void _applyOther()
        {
            // Reset first so a value from an earlier pass does not survive when this pass finds no
            // style or the legend is a Size legend.
            this._showSymbol_ = null;
            if (_LegendUtility._isType(this._legendItemView()._data._legend, LegendType.Size))
            {
                return;
            }
            var style = _LegendUtility._getRelativedSeriesViewStyle(this);
            if (style != null)
            {
                _DataPointStyleOptionExtension._mergeDataPointStyleOption(this._getDataPointStyleOption(), style);
                this._showSymbol_ = style.symbols;
            }
        }

        #endregion
    }

    #endregion
}
