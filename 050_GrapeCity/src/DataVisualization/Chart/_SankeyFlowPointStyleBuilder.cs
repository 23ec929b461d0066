/*
 * Builds the styles for Sankey flow elements in their selected, unselected and hover states, plus
 * the base data-point style. Each state builder starts from an empty style and applies option
 * objects in a fixed order, so each later option is applied on top of the earlier ones. In the
 * default color mode, the flow's own style options are applied directly. In any other mode, colors
 * come from the node option and from the source node, the target node or a gradient between the
 * two, and the flow's style adds only opacity, stroke width and dash settings.
 */
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;


#nullable disable
namespace GrapeCity.DataVisualization.Chart
{
  public class _SankeyFlowPointStyleBuilder : 
    _PointStyleBuilder<ISankeyFlowView>
  {
    /// <summary>
    /// Applies the chart-wide, plot-wide and then flow-specific selected options. Reordering these
    /// calls changes which option wins when two of them set the same property.
    /// </summary>
    public override IStyle _buildSelectedPointStyle(
      IPointView pointView,
      ISelectionStyleOption apiSelectedStyle)
    {
      ISankeyFlowView sankeyFlowView = this._toPointView(pointView);
      // Every argument is null, so the result holds only what the option layers below put into it.
      IStyle style = _StyleUtility._buildStyle(new double?(), (string) null, new double?(), (string) null, new double?(), (string) null, new bool?());
      this._applyDataPointStyleOption(style, sankeyFlowView._getPlotView()._getDefinition()._dvConfigOption.selectedStyle);
      this._applyDataPointStyleOption(style, sankeyFlowView._getPlotView()._getDefinition()._plotConfigOption.selectedStyle);
      this._applyDataPointStyleOption(style, sankeyFlowView._getSankeyPlotView()._getSankeyPlotDefinition()._getSankeyPlotConfigOption().flow.selectedStyle);
      return style;
    }

    public override IStyle _buildUnselectedPointStyle(IPointView pointView)
    {
      ISankeyFlowView sankeyFlowView = this._toPointView(pointView);
      IStyle style = _StyleUtility._buildStyle(new double?(), (string) null, new double?(), (string) null, new double?(), (string) null, new bool?());
      this._applyDataPointStyleOption(style, sankeyFlowView._getPlotView()._getDefinition()._dvConfigOption.unselectedStyle);
      this._applyDataPointStyleOption(style, sankeyFlowView._getPlotView()._getDefinition()._plotConfigOption.unselectedStyle);
      this._applyDataPointStyleOption(style, sankeyFlowView._getSankeyPlotView()._getSankeyPlotDefinition()._getSankeyPlotConfigOption().flow.unselectedStyle);
      return style;
    }

    /// <summary>
    /// Unlike the selected and unselected builders, hover skips the chart-wide option and applies
    /// only the plot and flow hover options.
    /// </summary>
    public override IStyle _buildHoverPointStyle(IPointView pointView)
    {
      ISankeyFlowView sankeyFlowView = this._toPointView(pointView);
      IStyle style = _StyleUtility._buildStyle(new double?(), (string) null, new double?(), (string) null, new double?(), (string) null, new bool?());
      this._applyDataPointStyleOption(style, sankeyFlowView._getPlotView()._getDefinition()._plotConfigOption.hoverStyle);
      this._applyDataPointStyleOption(style, sankeyFlowView._getSankeyPlotView()._getSankeyPlotDefinition()._getSankeyPlotConfigOption().flow.hoverStyle);
      return style;
    }

    /// <summary>
    /// Any view that is not a Sankey flow view throws RuntimeError with ErrorCode.Unknown.
    /// </summary>
    protected override ISankeyFlowView _toPointView(IPointView pointView)
    {
      if (pointView is ISankeyFlowView)
        return (ISankeyFlowView) pointView;
      throw new RuntimeError(ErrorCode.Unknown);
    }

    protected override IStyle _buildDefaultStyle()
    {
      return _StyleUtility._buildStyle(new double?(0.4), "#666666", new double?(1.0), "none", new double?(1.0), "none", new bool?());
    }

    /// <summary>
    /// A null color leaves the style untouched. Otherwise fill and stroke get the same color.
    /// </summary>
    protected override void _applyColor(IStyle style, IColor color, ISankeyFlowView pointView)
    {
      if (color == null)
        return;
      style.fill = color;
      style.stroke = color;
    }

    protected override void _applyDataPointStyle(IStyle style, ISankeyFlowView pointView)
    {
      ISankeyFlowOption flow = pointView._getSankeyPlotView()._getSankeyPlotDefinition()._getSankeyPlotConfigOption().flow;
      SankeyColorMode colorMode = flow.colorMode;
      // In the default mode, the flow style is applied first and the point's internal style
      // second, so per-point settings override flow-wide ones.
      if (colorMode == default (SankeyColorMode))
      {
        this._applyDataPointStyleOption(style, flow.style);
        this._applyDataPointStyleOption(style, pointView._internalStyle());
        return;
      }
      // In other modes, the node option's colors form the base and the mode-specific node colors
      // replace them. The flow styles then pass through _applyFlowStyleOverrides, which never sets
      // fill or stroke, so they cannot undo the node-derived colors.
      ISankeyNodeOption node = pointView._getSankeyPlotView()._getSankeyPlotDefinition()._getSankeyPlotConfigOption().node;
      IDataPointStyleOption nodeStyleOption = (IDataPointStyleOption) null;
      if (node != null)
      {
        nodeStyleOption = node.style;
        this._applyNodeColorOption(style, nodeStyleOption);
      }
      this._applyNodeInternalColor(style, pointView, colorMode, nodeStyleOption);
      this._applyFlowStyleOverrides(style, flow.style);
      this._applyFlowStyleOverrides(style, pointView._internalStyle());
    }

    /// <summary>
    /// A null option is a no-op. Fill and stroke are each replaced only when the option defines
    /// them, so an undefined property keeps its earlier value.
    /// </summary>
    protected void _applyNodeColorOption(
      IStyle style,
      IDataPointStyleOption nodeStyleOption)
    {
      if (nodeStyleOption == null)
        return;
      if (nodeStyleOption.fill != null)
        style.fill = _OptionUtility._colorFromOption(nodeStyleOption.fill);
      if (nodeStyleOption.stroke != null)
        style.stroke = _OptionUtility._colorFromOption(nodeStyleOption.stroke);
    }

    private void _applyFlowStyleOverrides(IStyle style, IDataPointStyleOption styleOption)
    {
      if (styleOption == null)
        return;
      if (styleOption.opacity.HasValue)
        style.fillOpacity = styleOption.opacity;
      if (styleOption.strokeOpacity.HasValue)
        style.strokeOpacity = styleOption.strokeOpacity;
      // The stroke width option is an object, and only its top value is copied into the style.
      if (styleOption.strokeWidth != null)
        style.strokeWidth = new double?(styleOption.strokeWidth.top);
      if (styleOption.strokeDasharray != null)
        style.strokeDasharray = styleOption.strokeDasharray;
    }

    protected virtual void _applyNodeInternalColor(
      IStyle style,
      ISankeyFlowView pointView,
      SankeyColorMode colorMode,
      IDataPointStyleOption nodeStyleOption)
    {
      // Source and Target copy fill and stroke from that node's internal style. Any mode other
      // than these and Gradient leaves the style unchanged.
      if (colorMode == SankeyColorMode.Source)
      {
        this._applyNodeColorOption(style, pointView._getSourceNodeView()._internalStyle());
        return;
      }
      if (colorMode == SankeyColorMode.Target)
      {
        this._applyNodeColorOption(style, pointView._getTargetNodeView()._internalStyle());
        return;
      }
      if (colorMode != SankeyColorMode.Gradient)
        return;
      ISankeyNodeView nodeView1 = pointView._getSourceNodeView();
      ISankeyNodeView nodeView2 = pointView._getTargetNodeView();
      IDataPointStyleOption nodeStyle1 = nodeView1._internalStyle();
      IDataPointStyleOption nodeStyle2 = nodeView2._internalStyle();
      IColor sourceFill = (IColor) null;
      IColor targetFill = (IColor) null;
      IColor sourceStroke = (IColor) null;
      IColor targetStroke = (IColor) null;
      if (nodeStyle1 != null)
      {
        sourceFill = nodeStyle1.fill != null ? _OptionUtility._colorFromOption(nodeStyle1.fill) : (IColor) null;
        sourceStroke = nodeStyle1.stroke != null ? _OptionUtility._colorFromOption(nodeStyle1.stroke) : (IColor) null;
      }
      if (nodeStyle2 != null)
      {
        targetFill = nodeStyle2.fill != null ? _OptionUtility._colorFromOption(nodeStyle2.fill) : (IColor) null;
        targetStroke = nodeStyle2.stroke != null ? _OptionUtility._colorFromOption(nodeStyle2.stroke) : (IColor) null;
      }
      // A fill gradient is built only if at least one end node has an explicit fill. The missing
      // end falls back to the node option and then to its node's palette color. Example: the
      // source fill is set, the target has none and the node option has no fill, so the gradient
      // runs from the source fill to the target node's palette color.
      if (sourceFill != null || targetFill != null)
      {
        sourceFill = this._applyColorOptionOrDefault(sourceFill, nodeStyleOption, nodeView1._paletteColor, true);
        targetFill = this._applyColorOptionOrDefault(targetFill, nodeStyleOption, nodeView2._paletteColor, true);
        // If the color builder does not implement ISankeyFlowPointColorBuilder, the fill stays as
        // set earlier.
        if (this._pointColorBuilder is ISankeyFlowPointColorBuilder pointColorBuilder)
          style.fill = pointColorBuilder._createFlowGradientColor(sourceFill, targetFill);
      }
      // The stroke gradient follows the same rules, checked separately, so fill and stroke
      // gradients can appear independently.
      if (sourceStroke != null || targetStroke != null)
      {
        sourceStroke = this._applyColorOptionOrDefault(sourceStroke, nodeStyleOption, nodeView1._paletteColor, false);
        targetStroke = this._applyColorOptionOrDefault(targetStroke, nodeStyleOption, nodeView2._paletteColor, false);
        if (this._pointColorBuilder is ISankeyFlowPointColorBuilder pointColorBuilder)
          style.stroke = pointColorBuilder._createFlowGradientColor(sourceStroke, targetStroke);
      }
    }

    /// <summary>
    /// Fallback order is the node's own color, then the node option's fill or stroke (chosen by
    /// isFill), then the palette color. A null option goes straight to the palette color.
    /// </summary>
    private IColor _applyColorOptionOrDefault(
      IColor defaultColor,
      IDataPointStyleOption nodeStyleOption,
      IColor paletteColor,
      bool isFill)
    {
      if (defaultColor != null)
        return defaultColor;
      if (nodeStyleOption == null)
        return paletteColor;
      if (isFill && nodeStyleOption.fill != null)
        return _OptionUtility._colorFromOption(nodeStyleOption.fill);
      if (!isFill && nodeStyleOption.stroke != null)
        return _OptionUtility._colorFromOption(nodeStyleOption.stroke);
      return paletteColor;
    }
  }
}
