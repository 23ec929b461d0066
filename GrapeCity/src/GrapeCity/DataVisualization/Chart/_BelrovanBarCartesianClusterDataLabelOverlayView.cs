/*
 * Builds, lays out, draws and hit-tests text labels for the stacked clusters of a cartesian plot.
 * useData asks the owner plot for its stack cluster views. Each visible cluster with non-null text
 * becomes a label frame that holds shaped text content, offsets and a pair of attachment agents,
 * and every other method works from that list. Layout places each frame, then re-places Auto
 * labels that overflow the inner plot area as Inside labels, then shifts frames that are still
 * outside the plot outline back inside it. Drawing and hit testing skip frames the overlap checker
 * has marked, and the box bounds are the union of all frame boxes.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
  public class _BelrovanBarCartesianClusterDataLabelOverlayView : _BaseOverlayView<ICartesianPlotView, IBelrovanDataLabelDefinition>, IBoxBounded, IQueryInterface {
    /// <summary>
    /// Starts empty and is replaced on each useData call, so layout, drawing and hit testing have
    /// nothing to work on until data has been used.
    /// </summary>
    private List<_BELROVANClusterLabelFrame> _labelFrames;
    public _BelrovanBarCartesianClusterDataLabelOverlayView(ICartesianPlotView ownerView, IBelrovanDataLabelDefinition definition)
    : base(ownerView, definition) {
      this._labelFrames = new List<_BELROVANClusterLabelFrame> { };
    }

    public IBelrovanDataLabelDefinition _belrovanClusterLabelOverlayDefinition() {
      return this._definition;
    }

    public override void _buildOverlayItemViews() {
    }

    public override void useData() {
      this._labelFrames = this._getLabelFrames();
    }

    private List<_BELROVANClusterLabelFrame> _getLabelFrames() {
      var view = this;
      var result = new List<_BELROVANClusterLabelFrame> { };
      var stackClusterViews = BELROVANClusterLabelUtil.extractStackClusterView(view._ownerView);
      // A missing cluster list gives an empty frame list rather than null, so the later loops need
      // no null check.
      if (stackClusterViews == null) {
        return result;
      }
      foreach (var stackClusterView in stackClusterViews) {
        var labelFrame = view._getLabelFrame(stackClusterView);
        if (labelFrame == null) {
          continue;
        }
        ArrayExtension.push(result, new _BELROVANClusterLabelFrame[] { labelFrame });
      }
      return result;
    }

    private _BELROVANClusterLabelFrame _getLabelFrame(IStackClusterView a) {
      var view = this;
      // A formatting object is built from the overlay definition's plugins, once for each cluster.
      var stringFormatting= _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, view._definition._pluginCollection);
      return view._getLabelFrame(a, stringFormatting);
    }

    private _BELROVANClusterLabelFrame _getLabelFrame(IStackClusterView a, IStringFormatting b) {
      var view = this;
      // Hidden clusters get no frame, so they take no part in layout, overlap checks, drawing or
      // hit testing.
      if (!a._visible()) {
        return null;
      }

      var option = view._belrovanClusterLabelOverlayDefinition()._option;

      var text = view._getLabelText(a, option, b);
      if (text == null) {
        return null;
      }

      var content = view._translateLabelShapePrototypeFromTemplateOption(text, option);

      var labelFrame = view._createLabelFrame((IPlotView)a._plotView(), text, content, option);
      if (labelFrame == null) {
        return null;
      }

      // The manager gets both a radial and a rectangular agent for this cluster, and both share
      // the same option and content; it is bound to the frame below.
      var attachmentAgentManager = new AttachmentAgentManager(new AttachmentAgent[]{
        new _BELROVANRadialClusterAttachmentAgent(a, option, content),
        new _BELROVANRectClusterAttachmentAgent(a, option, content),
      });
      if (content == null) {
        return null;
      }

      if (attachmentAgentManager == null) {
        return null;
      }

      labelFrame.BindToManager(attachmentAgentManager);
      return labelFrame;
    }

    private string _getLabelText(IStackClusterView a, GrapeCity.DataVisualization.Options.IGCESDataLabelOption b, IStringFormatting c) {
      var view = this;
      // A missing template falls back to "{Sum}", so an unconfigured label shows the value
      // _ClusterLabelTextProxy gives for Sum.
      var templateExpressionText = b.template != null ? b.template : "{Sum}";

      var templateSyntaxEngine = _TemplateSyntaxEngine._defaultSyntaxEngine();
      var templateExpression = templateSyntaxEngine.parse(templateExpressionText);
      var dataSource = new _ClusterLabelTextProxy(a, c);
      var customPluginOptions = view._ownerView._getDefinition()._plotConfigOption.plugins;
      var pluginCollection = view._ownerView._getDefinition()._pluginCollection;

      // Evaluated with the owner plot's plugin options and plugin collection, while the formatting
      // passed in was built from the overlay definition's plugins.
      var text = templateSyntaxEngine.evaluate(templateExpression, dataSource, customPluginOptions, pluginCollection);
      var lines = view._splitLabelTextToLines(text);

      // A null evaluation result becomes an empty list, so the cluster gets no label.
      if (lines == null) {
        return null;
      }

      if (lines.Count <= 0) {
        return null;
      }

      return ArrayExtension.join(lines, "\n");
    }

    private List<string> _splitLabelTextToLines(string a) {
      var lines = new List<string> { };
      if (a == null)
        return lines;

      // Each line is parsed into objects whose values are concatenated, which flattens any
      // structure StringObject._parse finds into plain text before the lines are joined again with
      // "\n".
      lines = StringExtension.split(a, "\n");
      for (var i = 0; i < lines.Count; i++) {
        var labelObjects = StringObject._parse(ArrayExtension.get(lines, i));
        var tempLabelFormatText = "";
        foreach (var labelObject in labelObjects) {
          tempLabelFormatText += labelObject.value;
        }
        ArrayExtension.set(lines, i, tempLabelFormatText);
      }

      return lines;
    }

    private _BELROVANClusterLabelFrame _createLabelFrame(IPlotView a, string b, IGCESLabelShapePrototype c, GrapeCity.DataVisualization.Options.IGCESDataLabelOption d) {
      var labelFrame = new _BELROVANClusterLabelFrame(a, b, d);
      labelFrame._setContent(c);

      // The offsets are set only when the offset option parses to a coordinate; otherwise the
      // frame keeps its own defaults.
      var coordinateValue = AnnotationLib._parseCoordinateValue(d.offset);
      if (coordinateValue != null) {
        labelFrame.xOffset = coordinateValue.x;
        labelFrame.yOffset = coordinateValue.y;
      }

      if (d.shape.content != null) {
        labelFrame.shape = d.shape.content;
      }

      return labelFrame;
    }

    private IGCESLabelShapePrototype _translateLabelShapePrototypeFromTemplateOption(string a, GrapeCity.DataVisualization.Options.IGCESDataLabelOption b) {
      var templateLabelShape = new _BELROVANLabelShape(a);

      templateLabelShape.textStyle = b.textStyle;
      templateLabelShape.backgroundStyle = b.style;

      // labelCenter and shapeScale are read as pairs, with index 0 as the first argument and index
      // 1 as the second.
      if (b.shape.labelCenter != null) {
        templateLabelShape._setShapeLocation(ArrayExtension.get(b.shape.labelCenter, 0), ArrayExtension.get(b.shape.labelCenter, 1));
      }

      if (b.shape.shapeScale != null) {
        templateLabelShape._setShapeScale(ArrayExtension.get(b.shape.shapeScale, 0), ArrayExtension.get(b.shape.shapeScale, 1));
      }

      templateLabelShape._position(b.position);

      return templateLabelShape;
    }

    protected override void _layoutContent(IRender render, IRenderContext context) {
      var view = this;
      foreach (var labelFrame in this._labelFrames)
      labelFrame._layoutLabel(render, context);

      // Order matters: the auto pass reads the rectangles from the first layout, and the outside
      // pass runs last so its shift applies to the final geometry.
      view._layoutForAutoPosition(render, view._ownerView, view._labelFrames, context);
      view._layoutForOutsideLabel(render, view._ownerView, view._labelFrames, context);
    }

    protected override void _drawView(IRender render, IRenderContext context) {
      var view = this;
      if (!context._renderLabel) {
        return;
      }

      // Overlap flags are set here on every draw and are also read by _hitTest, so hit testing
      // follows the most recent draw.
      _LabelOverlapChecker._checkOverlap(context, view._labelFrames, view._ownerView._dataPointDataLabelOption().overlappingLabels);

      foreach (var labelFrame in view._labelFrames) {
        if (labelFrame._getOverlap()) {
          continue;
        }
        labelFrame._render(render, context);
      }
    }

    public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction) {
      var view = this;
      // Answers only at this view's own z level.
      if (view._zLevel != currentZLevel) {
        return null;
      }

      // Reversed so that frames later in the list, which are rendered over earlier ones, are
      // tested first; the first non-null result wins.
      var labels = ArrayExtension.reverse(ArrayExtension.concat(view._labelFrames));
      foreach (var labelFrame in labels) {
        if (labelFrame == null) {
          continue;
        }

        if (labelFrame._getOverlap()) {
          continue;
        }

        var hitTestResult = labelFrame._hitTest(point, currentZLevel, prediction);
        if (hitTestResult != null) {
          return hitTestResult;
        }
      }

      return null;
    }

    public IRectangle CloneRectangle() {
      var view = this;
      var rectangles = new List<IRectangle> { };
      foreach (var frame in view._labelFrames) {
        var labelFrame = frame.queryInterface("IBoxBounded") as IBoxBounded;
        if (labelFrame == null) {
          continue;
        }

        ArrayExtension.push(rectangles, new IRectangle[] { labelFrame.CloneRectangle() });
      }

      // Null when no frame exposes IBoxBounded, which includes the case before useData has run.
      if (rectangles.Count <= 0) {
        return null;
      }

      return _RectangleUtility._unionOfRectangles(ArrayExtension.toArray(rectangles));
    }

    public override IQueryInterface queryInterface(string name) {
      var view = this;
      if (name == "IBoxBounded") {
        return BoxBounded.Pack(view);
      }

      return base.queryInterface(name);
    }

    private void _layoutForAutoPosition(IRender render, ICartesianPlotView plotView, List<_BELROVANClusterLabelFrame> labelFrames, IRenderContext context) {
      var plotAreaRect = context._innerPlotAreaRect;
      if (plotAreaRect == null) {
        return;
      }

      // Tolerances per side in the order top, right, bottom, left. For example, plot left 10 and
      // label left 9.4 gives 0.6 > 0.5, which counts as overflow, while 9.6 gives 0.4 and is
      // ignored.
      var gap = new List<double> { 0.5, 0.5, 0.5, 0.5 };

      // With swapped axes only left and right overflow is checked; otherwise only top and bottom.
      var isVertical = plotView._swapAxes();

      foreach (var labelFrame in labelFrames) {
        if (labelFrame.option.position != GrapeCity.DataVisualization.Options.BELROVANPosition.Auto) {
          continue;
        }

        //Check whether the label goes beyond the plot area
        var autoPositionLabelRect = labelFrame.CloneRectangle();
        if (autoPositionLabelRect == null) {
          continue;
        }

        var isOverPlotArea = false;
        if (isVertical) {
          isOverPlotArea = plotAreaRect.left - autoPositionLabelRect.left > gap[3]
            || autoPositionLabelRect.right - plotAreaRect.right > gap[1];
        } else {
          isOverPlotArea = plotAreaRect.top - autoPositionLabelRect.top > gap[0]
            || autoPositionLabelRect.bottom - plotAreaRect.bottom > gap[2];
        }

        if (isOverPlotArea) {
          (labelFrame._getContent() as IRotatableLabelShapePrototype)._position(GrapeCity.DataVisualization.Options.BELROVANPosition.Inside);
          labelFrame._layoutLabel(render, context);
          (labelFrame._getContent() as IRotatableLabelShapePrototype)._position(GrapeCity.DataVisualization.Options.BELROVANPosition.Auto);
        }
      }
    }

    private void _layoutForOutsideLabel(IRender render, ICartesianPlotView plotView, List<_BELROVANClusterLabelFrame> labelFrames, IRenderContext context) {
      // Uses the plot outline, not the inner plot area used by the auto pass.
      var plotAreaRect = plotView._getOutlineRectangle();
      if (plotAreaRect == null) {
        return;
      }

      foreach (var labelFrame in labelFrames) {
        var labelRect = labelFrame.CloneRectangle();
        if (labelRect == null) {
          continue;
        }

        var rightOffset = 0.0;
        var bottomOffset = 0.0;

        // Top overflow is checked before bottom. For example, label top 5 with outline top 10
        // gives 5, moving the label down 5; label bottom 120 with outline bottom 100 gives -20,
        // moving it up. A label taller than the outline therefore ends up aligned to the top edge,
        // and left/right work the same way.
        if (labelRect.top < plotAreaRect.top) {
          bottomOffset = plotAreaRect.top - labelRect.top;
        } else if (labelRect.bottom > plotAreaRect.bottom) {
          bottomOffset = plotAreaRect.bottom - labelRect.bottom;
        }

        if (labelRect.left < plotAreaRect.left) {
          rightOffset = plotAreaRect.left - labelRect.left;
        } else if (labelRect.right > plotAreaRect.right) {
          rightOffset = plotAreaRect.right - labelRect.right;
        }

        labelFrame._translate(rightOffset, bottomOffset);
      }
    }
  }
}
