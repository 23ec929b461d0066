/*
 * Builds the style of a bar point in a Cartesian chart by applying style options to an IStyle in
 * layers, as the Cartesian builder it extends does, except that the plot-level layer may be an
 * alternate style. _toPointView narrows a generic point view to the bar view type,
 * _applyDataPointStyle applies the layers, and _barDataPointStyle picks which plot-level option
 * feeds the second layer.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _BarCartesianPointStyleBuilder
    /// </summary>
    /// <typeparam name="TPointView"></typeparam>
    public class _BarCartesianPointStyleBuilder<TPointView> : _CartesianPointStyleBuilder<TPointView> where TPointView : IBarCartesianPointView
    {
        /// <summary>
        /// _BarCartesianPointStyleBuilder
        /// </summary>
        /// <param name="useSymbolStyle"></param>
        /// <param name="pointColorBuilder"></param>
        public _BarCartesianPointStyleBuilder(bool useSymbolStyle = false, IPointColorBuilder pointColorBuilder = null) : base(useSymbolStyle, pointColorBuilder)
        {

        }

        /// <summary>
        /// _toPointView
        /// </summary>
        /// <param name="pointView"></param>
        /// <returns></returns>
        protected override TPointView _toPointView(IPointView pointView)
        {
            // Only the bar interface is tested here, so any other point view, including a plain
            // Cartesian one, ends in a RuntimeError with ErrorCode.Unknown.
            if (pointView is IBarCartesianPointView)
            {
                return (TPointView)pointView;
            }
            else
            {
                throw new RuntimeError(ErrorCode.Unknown);
            }
        }

        /// <summary>
        /// _applyDataPointStyle
        /// </summary>
        /// <param name="style"></param>
        /// <param name="pointView"></param>
        protected override void _applyDataPointStyle(IStyle style, TPointView pointView)
        {
            _OptionUtility._applyStyleOption(style, pointView._getPlotView()._getDefinition()._dvConfigOption.style);
            // Unlike the Cartesian builder, the plot layer here comes from _barDataPointStyle, so
            // alternate points can take the plot's altStyle.
            _applyDataPointStyleOption(style, this._barDataPointStyle(pointView));
            _applyDataPointStyleOption(style, pointView._getCartesianSeriesView()._getCartesianSeriesDataModel()._seriesStyle());
            _applyDataPointStyleOption(style, pointView._getCartesianSeriesView()._internalStyle());
            _applyDataPointStyleOption(style, pointView._internalStyle());
        }

        /// <summary>
        /// _barDataPointStyle
        /// </summary>
        /// <param name="pointView"></param>
        /// <returns></returns>
        protected IDataPointStyleOption _barDataPointStyle(TPointView pointView)
        {
            // altStyle is used only when it is set and the point reports itself as alternate; for
            // example, an alternate point with altStyle null falls back to the plot's normal
            // style, as does every non-alternate point.
            if (pointView._getPlotView()._getDefinition()._plotConfigOption.altStyle != null && pointView._isAlternate())
            {
                return pointView._getPlotView()._getDefinition()._plotConfigOption.altStyle;
            }
            else
            {
                return pointView._getPlotView()._getDefinition()._plotConfigOption.style;
            }
        }
    }
}
