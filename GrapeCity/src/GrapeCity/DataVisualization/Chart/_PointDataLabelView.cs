/*
 * Builds and lays out a data label attached to one chart point. Text overflow and alignment are
 * resolved through a fallback chain: first the label's own option, then the plot config, the plot
 * area and the top-level config options. The style is built by layering those same sources in the
 * reverse order. During layout, an explicit angle rotates the text and moves the connecting line's
 * end point onto the rotated box's edge. Drawing then renders that line, if one is configured,
 * before the label itself.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
  public abstract class _PointDataLabelView<TOwnerView> : _DataLabelView<TOwnerView, IPlotConfigTextOption>, IPointDataLabelView
    where TOwnerView : IPointView {
    protected readonly TOwnerView _pointView;

    public _PointDataLabelView(TOwnerView ownerView, IDataLabelContent content, IPlotConfigTextOption option)
      : base(ownerView, content, option) {
      _pointView = ownerView;
    }

    /// <summary>
    /// Returns _ownerView, the same object stored in _pointView by the constructor.
    /// </summary>
    public IPointView _getPointView() {
      return this._ownerView;
    }

    /// <summary>
    /// An unset maxWidth means no width limit, reported as double.MaxValue.
    /// </summary>
    public double maxWidth {
      get {
        var maxWidth = this.__option.maxWidth;
        if (maxWidth == null) {
          return double.MaxValue;
        }
        return maxWidth.Value;
      }
    }

    /// <summary>
    /// Takes the first overflow value set, in this order: label option, plot config, plot area,
    /// top-level config. If none of them sets one, it falls back to Clip.
    /// </summary>
    protected override TextOverflow _textOverflow() {
      var textOverflow = this.__option.textStyle.overflow;
      if (textOverflow != null) {
        return textOverflow.Value;
      }
      var plotConfigOption = this._ownerView._getPlotView()._getDefinition()._plotConfigOption;
      if (plotConfigOption.textStyle.overflow != null) {
        return plotConfigOption.textStyle.overflow.Value;
      }
      var plotAreaOption = this._ownerView._getPlotView()._getDefinition()._plotAreaOption;
      if (plotAreaOption.textStyle.overflow != null) {
        return plotAreaOption.textStyle.overflow.Value;
      }
      var dvConfigOption = this._ownerView._getPlotView()._getDefinition()._dvConfigOption;
      if (dvConfigOption.textStyle.overflow != null) {
        return dvConfigOption.textStyle.overflow.Value;
      }
      return TextOverflow.Clip;
    }

    /// <summary>
    /// Uses the same fallback order as _textAlignment's sibling _textOverflow, but has no default.
    /// When no level sets an alignment, align is still null here, so null is returned.
    /// </summary>
    protected override HAlign? _textAlignment() {
      var align = this.__option.textStyle.alignment;
      if (align != null) {
        return align;
      }
      var plotConfigOption = this._ownerView._getPlotView()._getDefinition()._plotConfigOption;
      if (plotConfigOption.textStyle.alignment != null) {
        return plotConfigOption.textStyle.alignment;
      }
      var plotAreaOption = this._ownerView._getPlotView()._getDefinition()._plotAreaOption;
      if (plotAreaOption.textStyle.alignment != null) {
        return plotAreaOption.textStyle.alignment;
      }
      var dvConfigOption = this._ownerView._getPlotView()._getDefinition()._dvConfigOption;
      if (dvConfigOption.textStyle.alignment != null) {
        return dvConfigOption.textStyle.alignment;
      }
      return align;
    }

    /// <summary>
    /// Layers run from broadest to most specific, each call applied on top of the previous ones.
    /// Text style goes top-level config, then plot area, then plot config, then the owner's text
    /// option. Fill starts at no colour before the config and option backgrounds are applied.
    /// Stroke starts from the point colour before the line styles.
    /// </summary>
    protected override IStyle _createStyle() {
      var style = _StyleUtility._buildStyle();
      _OptionUtility._applyTextStyleOption(style, this._ownerView._getPlotView()
        ._getDefinition()._dvConfigOption.textStyle);
      _OptionUtility._applyTextStyleOption(style, this._ownerView._getPlotView()
        ._getDefinition()._plotAreaOption.textStyle);
      _OptionUtility._applyTextStyleOption(style, this._ownerView._getPlotView()
        ._getDefinition()._plotConfigOption.textStyle);
      _OptionUtility._applyTextStyleOption(style, this._ownerView._getTextOption().textStyle);

      _StyleUtility._applyFill(style, _CssColor.NoneColor());
      _OptionUtility._applyFillOption(style, this._ownerView._getPlotView()
        ._getDefinition()._dvConfigOption.style.backgroundColor);
      _OptionUtility._applyFillOption(style, this._ownerView._getPlotView()
        ._getDefinition()._plotAreaOption.style.backgroundColor);
      _OptionUtility._applyFillOption(style, this._ownerView._getTextOption().style.backgroundColor);

      _StyleUtility._applyStyle(style, _ViewUtility._defaultBorderStyle());
      _StyleUtility._applyStroke(style, this._defaultStrokeColor());
      _OptionUtility._applyLineStyleFromStyleOption(style, this._ownerView
        ._getPlotView()._getDefinition()._dvConfigOption.style);
      _OptionUtility._applyLineStyleFromStyleOption(style, this._ownerView
        ._getPlotView()._getDefinition()._plotAreaOption.style);
      _OptionUtility._applyLineStyleFromStyleOption(style, this.__option.style);
      return style;
    }

    protected override IColor _defaultStrokeColor() {
      return this._ownerView._getPointColor();
    }

    /// <summary>
    /// Defaults to Outside when the option leaves the position unset.
    /// </summary>
    public TextPosition _position() {
      return _NativeExtension._toNonNullEnum<TextPosition>(this.__option.position, TextPosition.Outside);
    }

    /// <summary>
    /// Defaults to Auto when no line position is set.
    /// </summary>
    public LinePosition _linePosition() {
      return _NativeExtension._toNonNullEnum<LinePosition>(this.__option.linePosition, LinePosition.Auto);
    }

    /// <summary>
    /// The angle is only applied when the base layout produced both line end points.
    /// </summary>
    public override void _layout(IRender render, IRectangle rectangle, IRenderContext context) {
      base._layout(render, rectangle, context);
      if (this._startPoint != null && this._endPoint != null) {
        var angle = this.__option.angle;
        if (angle != null) {
          double? angleRad = _Util.degree2Rad(angle.Value);
          this._setTextAngle(angleRad);
          // Rotation is about the text's own centre, so the label turns in place.
          this._setTextLocation(this._textView()._getRectangle().center);
          var rotatedRectangle = this._rotatedRectangle();
          var points = rotatedRectangle.points;
          var center = rotatedRectangle.center;

          IPoint endPoint = null;
          // Walks each edge of the rotated box. The modulo wraps the last corner back to the
          // first, closing the polygon. The line end becomes the point where the segment from the
          // start point to the box centre crosses an edge. If no edge crosses, _endPoint becomes
          // null and no connecting line is drawn.
          for (int i = 0, len = points.Count; i < len; i++) {
            var nextNode = (i + 1) % points.Count;
            endPoint = _ShapeUtil.getSegmentsIntersection(points[i], points[nextNode], this._startPoint, center);
            if (endPoint != null) break;
          }
          this._endPoint = endPoint;
        }
      }
    }

    protected override void _drawView(IRender render, IRenderContext context) {
      if (this.__text != null) {
        // Drawn before the base view so the label is rendered after the line.
        this._renderConnectingLine(render, context);
      }
      base._drawView(render, context);
    }

    protected virtual void _renderConnectingLine(IRender render, IRenderContext context) {
      var lineData = new ConnectingLineData();
      // Skips drawing when no connecting-line option is given or either end point is missing.
      if (this.__option.connectingLine == null) return;
      lineData.StartPoint = this._startPoint;
      lineData.EndPoint = this._endPoint;
      if (lineData.StartPoint == null || lineData.EndPoint == null) {
        return;
      }
      // The begin/restore pair brackets the line style so it does not carry over to later drawing.
      render.beginTransform();
      this._applyConnectingLineStyle(render);
      render.drawGroup("gcdv-connecting-line", null, null, new CallbackGroupContentDraw(lineData.DrawLine));
      render.restoreTransform();
    }

    protected void _applyConnectingLineStyle(IRender render) {
      IStyle style;
      var connectingLineOption = this.__option.connectingLine;
      if (connectingLineOption == null) {
        return;
      }

      style = _StyleUtility._buildStyle();
      _OptionUtility._applyLineStyleOption(style, connectingLineOption);

      // A connecting line with no stroke colour of its own takes the point's colour.
      if (style.stroke == null) {
        style.stroke = this._defaultStrokeColor();
      }

      _StyleUtility._applyStyle(render, style);
    }

    /// <summary>
    /// Holds both end points so the group callback can draw the line.
    /// </summary>
    private sealed class ConnectingLineData {
      public IPoint StartPoint;
      public IPoint EndPoint;

      internal void DrawLine(IRender render) {
        render.drawLine(StartPoint.x, StartPoint.y, EndPoint.x, EndPoint.y, null, null);
      }
    }
  }
}
