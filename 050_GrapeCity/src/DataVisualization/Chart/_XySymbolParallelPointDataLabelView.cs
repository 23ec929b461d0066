/*
 * Chooses where a data label sits around a symbol point in a parallel plot. Centered text gets no
 * position, and an explicit placement defers to the base class. Otherwise the label goes below the
 * point, or to its left when the axes are swapped, and moves to the opposite side when the
 * category axis is reversed.
 */
#nullable enable

namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>Cartesian symbol point DataLabel view internal use only.</summary>
  /// <exclude />
  public class _XySymbolParallelPointDataLabelView : _XySymbolPointDataLabelView<ISymbolParallelPointView>
  {
    /// <summary>Cartesian symbol point DataLabel view internal use only.</summary>
    /// <exclude />
    public _XySymbolParallelPointDataLabelView(ISymbolParallelPointView pointView, IDataLabelContent content, IPlotConfigTextOption option) : base(pointView, content, option) { }

    protected override Position _calculatePosition(TextPosition textPosition, Placement textPlacement)
    {
      if (textPosition == TextPosition.Center)
      {
        return Position.None;
      }
      if (textPlacement != default(Placement))
      {
        return base._calculatePosition(textPosition, textPlacement);
      }
      var plotView = _pointView as ISymbolParallelPointView;
      var parallelPlotView = plotView._getParallelSeriesView()._getParallelPlotView();
      bool swapAxes = parallelPlotView._getDefinition()._plotConfigOption.swapAxes;
      // The axis is looked up by the point's category value, so each category's axis has its own
      // reversed flag.
      bool reverseCategoryAxis = ((IXyParallelPlotView)parallelPlotView)._getAxisView(plotView._getCategoryValue())._getDefinition()._option.reversed;

      if (swapAxes)
      {
        return reverseCategoryAxis ? Position.Right : Position.Left;
      }

      return reverseCategoryAxis ? Position.Top : Position.Bottom;
    }
  }
}
