/*
 * Builds the style of a Cartesian chart point by applying style options to an IStyle in a fixed
 * order, from the chart-wide style through the plot and series to the point itself. _toPointView
 * narrows a generic point view to the Cartesian view type, and _applyDataPointStyle then reads the
 * plot definition, the series view and the point to supply each layer.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _CartesianPointStyleBuilder
    /// </summary>
    /// <typeparam name="TPointView"></typeparam>
    public partial class _CartesianPointStyleBuilder<TPointView> : _PointStyleBuilder<TPointView> where TPointView : ICartesianPointView
    {
        /// <summary>
        /// Both arguments go unchanged to the base builder; by default no symbol style is used and
        /// no point color builder is given.
        /// </summary>
        public _CartesianPointStyleBuilder(bool useSymbolStyle = false, IPointColorBuilder pointColorBuilder = null)
            : base(useSymbolStyle, pointColorBuilder)
        {
        }

        /// <summary>
        /// _toPointView
        /// </summary>
        /// <param name="pointView"></param>
        /// <returns></returns>
        protected override TPointView _toPointView(IPointView pointView)
        {
            if (pointView is ICartesianPointView)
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
            // The chart-wide style from the definition's _dvConfigOption is applied first, and
            // through _OptionUtility rather than the data-point helper used for the later layers.
            _OptionUtility._applyStyleOption(style, pointView._getPlotView()._getDefinition()._dvConfigOption.style);
            _applyDataPointStyleOption(style, pointView._getPlotView()._getDefinition()._plotConfigOption.style);
            _applyDataPointStyleOption(style, pointView._getCartesianSeriesView()._getCartesianSeriesDataModel()._seriesStyle());
            _applyDataPointStyleOption(style, pointView._getCartesianSeriesView()._internalStyle());
            _applyDataPointStyleOption(style, pointView._internalStyle());
        }
    }
}
