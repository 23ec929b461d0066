/*
 * Builds the drawing style for stock chart points by layering style options in a fixed order onto
 * a default style. The order is the chart-wide config style, then the plot style or alternate
 * style, then the series data style, the series view's internal style and the point's own internal
 * style. Alternate points with no alternate style configured have their fill cleared, which draws
 * them unfilled.
 */
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
  public class _StockPointStyleBuilder<TPointView> : _CartesianPointStyleBuilder<TPointView> 
    where TPointView : IStockPointView {
    public _StockPointStyleBuilder(bool useSymbolStyle = false, IPointColorBuilder pointColorBuilder = null) : base(useSymbolStyle, pointColorBuilder) {
    }

    /// <summary>
    /// Fails with an Unknown runtime error when the view is not a cartesian stock point.
    /// </summary>
    protected override TPointView _toPointView(IPointView pointView) {
      if (pointView is ICartesianPointView cartesianPointView && cartesianPointView is IStockPointView) {
        return (TPointView)pointView;
      }
      else {
        throw new RuntimeError(ErrorCode.Unknown);
      }
    }

    protected override IStyle _buildDefaultStyle() {
      // Passes "green" and 1 to the style utility, with all other arguments null.
      return _StyleUtility._buildStyle(null, null, null, "green", 1, null);
    }

    protected override void _applyDataPointStyle(IStyle style, TPointView pointView) {
      _OptionUtility._applyStyleOption(style, pointView._getPlotView()._getDefinition()._dvConfigOption.style);
      _applyDataPointStyleOption(style, _stockDataPointStyle(pointView));
      // The fill is cleared after the plot style is applied but before the series and point
      // styles, so those later layers can still set a fill.
      if (pointView._isAlternate()) {
        if (pointView._getPlotView()._getDefinition()._plotConfigOption.altStyle == null) {
          _StyleUtility._applyFill(style, _CssColor._none());
        }
      }
      _applyDataPointStyleOption(style, pointView._getCartesianSeriesView()._getCartesianSeriesDataModel()._seriesStyle());
      _applyDataPointStyleOption(style, pointView._getCartesianSeriesView()._internalStyle());
      _applyDataPointStyleOption(style, pointView._internalStyle());
    }

    /// <summary>
    /// Alternate points use the plot's alternate style when one exists; all other points use the
    /// plot's regular style.
    /// </summary>
    protected IDataPointStyleOption _stockDataPointStyle(TPointView pointView) {
      if (pointView._isAlternate()) {
        if (pointView._getPlotView()._getDefinition()._plotConfigOption.altStyle != null) {
          return pointView._getPlotView()._getDefinition()._plotConfigOption.altStyle;
        }
      }
      return pointView._getPlotView()._getDefinition()._plotConfigOption.style;
    }
  }
}
