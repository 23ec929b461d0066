/*
 * Builds and paints the background band behind a Cartesian data point, and resolves its symbol
 * style. When both axes are radial, _buildRadialBackgroundShape makes a donut segment around the y
 * axis view's center, sized from the point's x scale value and the plot's smallest distance
 * between dimension values; for any other axes it returns null. _renderBackground checks the
 * filter state and colors, asks _backgroundShape for a shape, and fills it between beginTransform
 * and restoreTransform, preferring a border-radius path and falling back to a plain rectangle or
 * donut. The symbol size and shape getters read the point's style, then the series view's, then
 * the series data model's, then the plot definition's.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
  public abstract partial class _CartesianPointView : _BasePointView<ICartesianSeriesView>, ICartesianPointView {

    protected IShape _buildRadialBackgroundShape() {
      IAxisView axisView = _getCartesianGroupView()._xAxisView(),
        axisView1 = _getCartesianGroupView()._yAxisView();

      double? minDistance = _getCartesianPlotView()._minDistanceInDimensionValues();
      // When the plot reports no minimum distance, the band is one dimension unit wide.
      double minDistanceInDimensionValues = !minDistance.HasValue ? 1 : minDistance.Value;

      double hw = minDistanceInDimensionValues;
      // The point's position on the x scale; a null value is treated as 0 below.
      double? cx = _getCartesianGroupView()._getXScaleValue(this);

      if (axisView is IRadialAxisView && axisView1 is IRadialAxisView) {
        IRadialAxisView radialAxisView = axisView as IRadialAxisView;

        IRadialAxisView radialAxisView1 = axisView1 as IRadialAxisView;
        IPoint center = new Point(radialAxisView1._cx, radialAxisView1._cy);

        // With swapped axes the x axis runs around the circle: the band covers cx ± hw/2, clamped
        // to the x scale's minimum and maximum and mapped to angles, while the radius spans the
        // whole y scale. Example: cx=3, hw=1 gives 2.5 to 3.5, each clamped, then turned into
        // start and end angles, with sweep = end - start.
        if (_swapAxes()) {
          double? maxValue = radialAxisView1._scaleModel._value(radialAxisView1._scaleModel._maximum);
          double? minValue = radialAxisView1._scaleModel._value(radialAxisView1._scaleModel._minimum);

          double? cy = radialAxisView._scaleModel._value(Math.max(new double?[] { (cx ?? 0) - hw * 0.5, radialAxisView._scaleModel._minimum }));
          double? hy = radialAxisView._scaleModel._value(Math.min(new double?[] { (cx ?? 0) + hw * 0.5, radialAxisView._scaleModel._maximum }));

          double d = maxValue ?? 0;
          double innerRadius = minValue ?? 0;
          double startAngle = cy ?? 0;
          double endAngle = hy ?? 0;
          return new _DonutShape(center,
            d,
            innerRadius,
            startAngle,
            endAngle - startAngle);
        }
        else {
          // Without swapping, the x value sets the radius: cx plus the axis radius offset, ± hw/2,
          // clamped to the scale range. The angular extent is the y axis's full start angle and
          // sweep.
          double? outerValue = radialAxisView._scaleModel._value(Math.min(new double?[] { (cx ?? 0) + radialAxisView._getRadiusOffset() + hw * 0.5, radialAxisView._scaleModel._maximum }));
          double? innerValue = radialAxisView._scaleModel._value(Math.max(new double?[] { (cx ?? 0) + radialAxisView._getRadiusOffset() - hw * 0.5, radialAxisView._scaleModel._minimum }));

          double d = outerValue ?? 0;
          double innerRadius = innerValue ?? 0;
          double startAngle = radialAxisView1._startAngle();
          double sweep = radialAxisView1._sweep;
          return new _DonutShape(center,
            d,
            innerRadius,
            startAngle,
            sweep);
        }
      }
      // Any axis pair other than two radial axes gives no radial shape.
      return null;
    }

    public virtual void _renderBackground(IRender render, IRenderContext context) {
      if (!this._canRenderBackground()) {
        return;
      }
      // The point's own color is set as the fill first, and the option is applied after it, so the
      // option's fill settings take effect last.
      IColor color = this.backgroundColor;
      IColorOption backgroundColor = this._backgroundColor(context);
      if (backgroundColor == null && color == null) {
        return;
      }

      IShape shape = this._backgroundShape();
      if (shape == null) {
        return;
      }

      // Every early return comes before beginTransform, so each begin here is matched by the
      // restoreTransform at the end, and fill changes stay scoped to this drawing.
      render.beginTransform();
      if (color != null) {
        render.fill = color;
      }
      if (backgroundColor != null) {
        _OptionUtility._applyFillOption(render, backgroundColor);
      }

      IBorderRadiusOption borderRadius = this._getStyleBorderRadius();
      IPath path;

      if (shape is _RectangleShape) {
        _RectangleShape rect = shape as _RectangleShape;
        // Shapes store a center, so the corner is center minus half the size. Example: center
        // (50,40) with size 20×10 gives x=40, y=35.
        path = _PathUtility._buildRectangleWithBorderRadius(
          rect.center.x - rect.size.width / 2,
          rect.center.y - rect.size.height / 2,
          rect.size.width,
          rect.size.height,
          borderRadius);
        // A null path means no rounded outline was built, so a plain rectangle is drawn instead.
        if (path != null) {
          render.drawPath(path,
            PathFillType.Nonzero,
            LineCap.Butt,
            LineJoin.Miter,
            null,
            null);
        }
        else {
          render.drawRect(rect.center.x - rect.size.width / 2,
            rect.center.y - rect.size.height / 2,
            rect.size.width,
            rect.size.height,
            null,
            null);
        }
      }
      else if (shape is _DonutShape) {
        _DonutShape donut = shape as _DonutShape;
        path = _PathUtility._buildDonutSegmentWithBorderRadius(
          donut.center.x,
          donut.center.y,
          donut.radius,
          donut.innerRadius,
          donut.startAngle,
          donut.sweepAngle,
          borderRadius);
        if (path != null) {
          render.drawPath(path,
            PathFillType.Nonzero,
            LineCap.Butt,
            LineJoin.Miter,
            null,
            null);
        }
        else {
          render.drawDonut(donut.center.x,
            donut.center.y,
            donut.radius,
            donut.innerRadius,
            donut.startAngle,
            donut.sweepAngle,
            null,
            null);
        }
      }

      // A shape that is neither a rectangle nor a donut draws nothing, but the transform is still
      // restored.
      render.restoreTransform();
    }

    /// <summary>
    /// Only points that are not filtered, and whose data-scale filter state is neither FilterOut
    /// nor Empty, get a background.
    /// </summary>
    private bool _canRenderBackground() {
      if (this._isFiltered()) {
        return false;
      }
      if (this._dataScaleFilteredType == _DataScaleFilteredType.FilterOut) {
        return false;
      }
      return this._dataScaleFilteredType != _DataScaleFilteredType.Empty;
    }

    /// <summary>
    /// The plot view decides the sign from the display value; yVal stays null when there is no
    /// display value.
    /// </summary>
    public bool _isPositive() {
      ICartesianPlotView plotView = this._getPlotView() as ICartesianPlotView;

      double? yVal = null;
      INumberStackValue value = this._getDisplayValue();
      if (value != null) {
        yVal = value.value;
      }

      return plotView._yPositive(yVal);
    }

    /// <summary>
    /// The first level that sets symbolSize wins; when no level sets it, the size is 10.
    /// </summary>
    public override double _getStyleSymbolSize() {
      IDataPointStyleOption style = this._internalStyle();
      if (style != null && style.symbolSize.HasValue) {
        return style.symbolSize.Value;
      }
      style = this._getCartesianSeriesView()._internalStyle();
      if (style != null && style.symbolSize.HasValue) {
        return style.symbolSize.Value;
      }
      style = this._getCartesianSeriesView()._getCartesianSeriesDataModel()._seriesStyle();
      if (style != null && style.symbolSize.HasValue) {
        return style.symbolSize.Value;
      }
      // The plot definition's config style is the last source checked.
      style = this._getDefinition()._plotConfigOption.style;
      if (style != null && style.symbolSize.HasValue) {
        return style.symbolSize.Value;
      }
      return 10;
    }

    /// <summary>
    /// An empty string counts as unset, the same as null; the result is null when no level sets a
    /// shape.
    /// </summary>
    public override string _getStyleSymbolShape() {
      IDataPointStyleOption style = this._internalStyle();
      if (style != null && style.symbolShape != null && style.symbolShape != "") {
        return style.symbolShape;
      }
      style = this._getCartesianSeriesView()._internalStyle();
      if (style != null && style.symbolShape != null && style.symbolShape != "") {
        return style.symbolShape;
      }
      style = this._getCartesianSeriesView()._getCartesianSeriesDataModel()._seriesStyle();
      if (style != null && style.symbolShape != null && style.symbolShape != "") {
        return style.symbolShape;
      }
      style = this._getDefinition()._plotConfigOption.style;
      if (style != null && style.symbolShape != null && style.symbolShape != "") {
        return style.symbolShape;
      }
      return null;
    }
  }
}
