/*
 * Defines the Excel-style waterfall connecting line. It passes the plot definition and line style
 * to its base. It creates an Excel connecting line overlay view only for bar cartesian plot views
 * and returns null for any other view.
 */
using GrapeCity.DataVisualization.Basic;
using GrapeCity.DataVisualization.Basic.Interface;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Excel水平桥接线定义
  /// </summary>
  public class _ExcelWaterfallConnectingLineDefinition : _WaterfallConnectLineDefinition
  {
    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="plotDefinition">绘图定义</param>
    /// <param name="option">线样式</param>
    public _ExcelWaterfallConnectingLineDefinition(IPlotDefinition plotDefinition, ILineStyleOption option): base(plotDefinition, option) { }

    /// <inheritdoc />
    public override IOverlayView _buildOverlayView(IPlotView plotView)
    {
      if (plotView is IBarCartesianPlotView)
        return new _ExcelWaterfallConnectingLineOverlayView((IBarCartesianPlotView)plotView, this);
      return null;
    }
  }
}
