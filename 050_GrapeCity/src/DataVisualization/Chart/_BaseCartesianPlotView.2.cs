/*
 * Works out the origin and baseline values that cartesian plot elements grow from, and whether a
 * value lies on the positive or negative side of them, flipping the sign for reversed axes. The
 * baseline is cached in `h` by `_getBaseLineValue` and cleared by `_layoutContent`, so it is
 * recomputed against fresh scales on each layout. `_attachCoordinateSystem` lets every group view
 * attach first, then falls back to plot-level axis views from a cartesian coordinate system.
 * `_getLayoutShapes` turns the boxes of box-bounded overlay views into rectangle shapes.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {

  public abstract partial class _BaseCartesianPlotView<TOwnerView, TGroupView, TSeriesView, TPointView> : _BasePlotView<TOwnerView, ICartesianPlotDefinition, ICartesianPlotDataModel, TPointView>, ICartesianPlotView where TOwnerView : IPlotListLayoutView where TGroupView : ICartesianGroupView where TSeriesView : ICartesianSeriesView where TPointView : ICartesianPointView {
    protected double _xOrigin()
    {
      var xAxisView = _xAxisView();
      var yOrigin = _yAxisView()._getDefinition()._option.origin;
      var result = 0D;
      var scale = xAxisView._scaleModel._scale;
      var xDataDomain = scale != null ? scale._valueRange() : null;
      var min = xDataDomain != null ? xDataDomain._min : null;
      var max = xDataDomain != null ? xDataDomain._max : null;

      // A missing min or max counts as 0. With range [0, 10], a y origin of 5 is used as is; with
      // range [-10, -2], -2 is used; with range [3, 8], 3 is used; otherwise the result is 0.
      if (yOrigin.HasValue && yOrigin.Value >= (min ?? 0D) && yOrigin.Value <= (max ?? 0D))
      {
        result = yOrigin.Value;
      }
      else if (max.HasValue && max.Value < 0)
      {
        result = max.Value;
      }
      else if (min.HasValue && min.Value > 0)
      {
        result = min.Value;
      }

      return result;
    }

    public double _getBaseLineValue() {
      // The cached value is reused until `_layoutContent` clears it.
      if (h.HasValue) return h.Value;

      var axis = _yAxisView();
      var result = 0D;

      // Percentage and stacked plots ignore the axis origin. They take whichever end of the y
      // value range lies nearest zero, or 0 when the range spans zero.
      if (_isPercentage() || _isStack())
      {
        var dataDomain = axis._scaleModel._scale._valueRange();
        if (dataDomain._max.HasValue && dataDomain._max.Value < 0)
        {
          result = dataDomain._max.Value;
        }
        else if (dataDomain._min.HasValue && dataDomain._min.Value > 0)
        {
          result = dataDomain._min.Value;
        }
        else
        {
          result = 0;
        }
      }
      else
      {
        result = _yOrigin();
      }

      h = result;
      return h.Value;
    }

    public virtual double _xAxisDirection(double value) {
      var reversed = _xAxisView()._scaleModel._getReversed();
      var cond = _isXPositive(value);

      // With an x origin of 0, value -3 gives -1, or +1 on a reversed axis.
      if (reversed)
      {
        cond = !cond;
      }

      return cond ? 1 : -1;
    }

    public double _yAxisDirection(double? value = null) {
      var reversed = _yAxisView()._scaleModel._getReversed();
      var cond = _yPositive(value);

      if (reversed)
      {
        cond = !cond;
      }

      return cond ? 1 : -1;
    }

    public bool _yPositive(double? value = null) {
      var baseLineValue = _getBaseLineValue();
      // A null value is measured as 0.
      var number = value.HasValue ? value.Value : 0D;

      // A value equal to the baseline counts as positive.
      return !(number < baseLineValue);
    }

    private bool _isXPositive(double value) {
      var origin = _xOrigin();

      return !(value < origin);
    }

    protected override void _attachCoordinateSystem(List<IAxisOption> axisOptions) {
      // Each group attaches in turn, so `tbw` and `b` end up holding the axis views from the last
      // group.
      foreach (var groupView in _groupViews)
      {
        groupView._attachCoordinateSystem(axisOptions);
        tbw = groupView._horizontalAxisView();
        b = groupView._verticalAxisView();
      }

      var csv = _getLayoutView()._coordinateSystemView(_definition.coordinateSystemDefinition);
      // Group attachment has already happened, so a non-cartesian system only skips the plot-level
      // fallback.
      if (!(csv is ICartesianCoordinateSystemView cartesianCsv)) return;

      var xAxisOption = _Util.find(axisOptions, (IAxisOption e) => Axis._isHorizontal(e));
      var yAxisOption = _Util.find(axisOptions, (IAxisOption e) => Axis._isVertical(e));
      if (xAxisOption == null) throw new RuntimeError(ErrorCode.UnexpectedNullValue);
      if (yAxisOption == null) throw new RuntimeError(ErrorCode.UnexpectedNullValue);

      // When axes are swapped, the y option drives the horizontal axis view.
      var horizontalOption = _swapAxes() ? yAxisOption : xAxisOption;
      var verticalOption = _swapAxes() ? xAxisOption : yAxisOption;

      // Plot-level axis views are attached only where the last group supplied none.
      if (tbw == null)
      {
        tbw = cartesianCsv._attachAxisView(horizontalOption, _getDefinition(), null);
      }
      if (b == null)
      {
        b = cartesianCsv._attachAxisView(verticalOption, _getDefinition(), null);
      }
    }

    protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context) {
      base._layoutContent(render, rectangle, context);

      // Clearing `h` here forces the baseline to be recomputed for the new layout.
      ArrayExtension.setLength(_visualViews, 0);
      h = null;
      _layoutGroupViews(render, rectangle, context);
    }

    public List<_RectangleShape> _getLayoutShapes() {
      var result = new List<_RectangleShape>();

      if (d()) return result;

      foreach (var view in _getOverlayViews())
      {
        // Overlay views that do not expose IBoxBounded add no shape.
        var boundedView = view.queryInterface("IBoxBounded") as IBoxBounded;

        if (boundedView == null)
        {
          continue;
        }

        var box = boundedView.box();
        ArrayExtension.push(result, _ShapeBuilder._defaultShapeBuilder._BuildRectangleShapeFromRect(box));
      }

      return result;
    }

    protected override void _beforeAttachCoordinateSystem() {
      base._beforeAttachCoordinateSystem();
      // Stack layout runs after the base preparation and before the axes are attached.
      _layoutStack();
    }
  }
}
