/*
 * Builds styles for the flow links of a Sankey plot in the selected, unselected and hover states,
 * and builds their base data-point style. Each state style starts from a fresh style and applies
 * option layers in a fixed order: the global options, the plot options, then the Sankey flow
 * options. The base style depends on the flow colorMode. With None, the flow style and the flow's
 * own style are applied in full. Otherwise fill and stroke come from node colors, and the flow
 * settings afterwards add only opacity, stroke width and dash.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyFlowPointStyleBuilder : _PointStyleBuilder<ISankeyFlowView>
    {
        public _SankeyFlowPointStyleBuilder(bool useSymbolStyle = false, IPointColorBuilder pointColorBuilder = null)
            : base(useSymbolStyle, pointColorBuilder)
        {
        }

        /// <summary>
        /// The three layers are applied in a fixed order: the definition's _dvConfigOption, then
        /// _plotConfigOption, then the flow option's selectedStyle. The apiSelectedStyle argument
        /// is not read in this body.
        /// </summary>
        public override IStyle _buildSelectedPointStyle(IPointView pointView, GrapeCity.DataVisualization.Options.ISelectionStyleOption apiSelectedStyle)
        {
            ISankeyFlowView _pointView = _toPointView(pointView);

            IStyle _style = _StyleUtility._buildStyle();

            _applyDataPointStyleOption(_style, _pointView._getPlotView()._getDefinition()._dvConfigOption.selectedStyle);
            _applyDataPointStyleOption(_style, _pointView._getPlotView()._getDefinition()._plotConfigOption.selectedStyle);
            _applyDataPointStyleOption(_style, _pointView._getSankeyPlotView()._getSankeyPlotDefinition()._getSankeyPlotConfigOption().flow.selectedStyle);

            return _style;
        }

        /// <summary>
        /// Uses the same three-layer order as the selected style, with each layer's
        /// unselectedStyle.
        /// </summary>
        public override IStyle _buildUnselectedPointStyle(IPointView pointView)
        {
            ISankeyFlowView _pointView = _toPointView(pointView);

            IStyle _style = _StyleUtility._buildStyle();

            _applyDataPointStyleOption(_style, _pointView._getPlotView()._getDefinition()._dvConfigOption.unselectedStyle);
            _applyDataPointStyleOption(_style, _pointView._getPlotView()._getDefinition()._plotConfigOption.unselectedStyle);
            _applyDataPointStyleOption(_style, _pointView._getSankeyPlotView()._getSankeyPlotDefinition()._getSankeyPlotConfigOption().flow.unselectedStyle);

            return _style;
        }

        /// <summary>
        /// Only two layers are applied here, the plot options and then the flow options, because
        /// hover has no _dvConfigOption layer.
        /// </summary>
        public override IStyle _buildHoverPointStyle(IPointView pointView)
        {
            ISankeyFlowView _pointView = _toPointView(pointView);

            IStyle _style = _StyleUtility._buildStyle();

            _applyDataPointStyleOption(_style, _pointView._getPlotView()._getDefinition()._plotConfigOption.hoverStyle);
            _applyDataPointStyleOption(_style, _pointView._getSankeyPlotView()._getSankeyPlotDefinition()._getSankeyPlotConfigOption().flow.hoverStyle);

            return _style;
        }

        /// <summary>
        /// Every style-building method in this class goes through this cast. Passing any point view
        /// that is not a Sankey flow view raises RuntimeError with ErrorCode.Unknown.
        /// </summary>
        protected override ISankeyFlowView _toPointView(IPointView pointView)
        {
            if (pointView is ISankeyFlowView) return (ISankeyFlowView)pointView;

            throw new RuntimeError(ErrorCode.Unknown);
        }

        protected override IStyle _buildDefaultStyle()
        {
            return _StyleUtility._buildStyle(0.4, "#666666", 1, "none", 1, "none");
        }

        /// <summary>
        /// A null color leaves the style unchanged. A non-null color sets both fill and stroke to
        /// the same value.
        /// </summary>
        protected override void _applyColor(IStyle style, IColor color, ISankeyFlowView pointView)
        {
            if (color != null)
            {
                style.fill = color;
                style.stroke = color;
            }
        }

        /// <summary>
        /// The colorMode decides which path sets the flow's fill and stroke. None uses the flow's
        /// own options. Every other mode takes its colors from the nodes.
        /// </summary>
        protected override void _applyDataPointStyle(IStyle style, ISankeyFlowView pointView)
        {
            ISankeyNodeOption nodeOption = null;
            IDataPointStyleOption styleOption = null;

            ISankeyFlowOption flowOption = pointView._getSankeyPlotView()._getSankeyPlotDefinition()._getSankeyPlotConfigOption().flow;
            SankeyColorMode colorMode = flowOption.colorMode;

            // In None mode the flow option style and then the flow's internal style are applied
            // through the general option path. This path includes colors, so either layer may set
            // fill and stroke.
            if (colorMode == SankeyColorMode.None)
            {
                _applyDataPointStyleOption(style, flowOption.style);
                _applyDataPointStyleOption(style, pointView._internalStyle());
                return;
            }

            // The node option style sets a base fill and stroke, which the mode-specific node
            // colors may then overwrite. styleOption stays null when there is no node option, and
            // the Gradient case uses it as its fallback.
            nodeOption = pointView._getSankeyPlotView()._getSankeyPlotDefinition()._getSankeyPlotConfigOption().node;
            if (nodeOption != null)
            {
                styleOption = nodeOption.style;
                _applyNodeColorOption(style, styleOption);
            }

            _applyNodeInternalColor(style, pointView, colorMode, styleOption);

            // These two calls copy only opacity, stroke opacity, stroke width and dash. Flow
            // options therefore cannot replace the node-derived fill and stroke in these modes.
            _applyDataPointStyleFlow(style, flowOption.style);
            _applyDataPointStyleFlow(style, pointView._internalStyle());
        }

        /// <summary>
        /// Only fill and stroke are copied, each one only when the option sets it. A null option
        /// leaves the style unchanged.
        /// </summary>
        protected void _applyNodeColorOption(IStyle style, IDataPointStyleOption nodeStyleOption)
        {
            if (nodeStyleOption == null) return;

            if (nodeStyleOption.fill != null) style.fill = _OptionUtility._colorFromOption(nodeStyleOption.fill);
            if (nodeStyleOption.stroke != null) style.stroke = _OptionUtility._colorFromOption(nodeStyleOption.stroke);
        }

        /// <summary>
        /// The option's opacity maps to fillOpacity. Each setting is copied only when present, so
        /// absent values keep what earlier layers set.
        /// </summary>
        private void _applyDataPointStyleFlow(IStyle stlye, IDataPointStyleOption styleOption)
        {
            if (styleOption == null) return;

            var _opacity = styleOption.opacity;
            if (_opacity.HasValue)
            {
                stlye.fillOpacity = styleOption.opacity;
            }

            var _strokeOpacity = styleOption.strokeOpacity;
            if (_strokeOpacity.HasValue)
            {
                stlye.strokeOpacity = styleOption.strokeOpacity;
            }

            // Only the top component of the strokeWidth option is used as the stroke width.
            if (styleOption.strokeWidth != null) stlye.strokeWidth = styleOption.strokeWidth.top;

            if (styleOption.strokeDasharray != null) stlye.strokeDasharray = styleOption.strokeDasharray;
        }

        /// <summary>
        /// Source and Target copy fill and stroke from that node's internal style. Gradient
        /// combines the source and target node colors into one gradient per channel. None and
        /// unknown modes leave the style unchanged.
        /// </summary>
        protected virtual void _applyNodeInternalColor(IStyle style, ISankeyFlowView pointView, SankeyColorMode colorMode, IDataPointStyleOption nodeStyleOption)
        {
            switch (colorMode)
            {
                case SankeyColorMode.Source:
                    _applyNodeColorOption(style, pointView._getSourceNodeView()._internalStyle());
                    return;
                case SankeyColorMode.Target:
                    _applyNodeColorOption(style, pointView._getTargetNodeView()._internalStyle());
                    return;

                case SankeyColorMode.Gradient:
                    {
                        ISankeyNodeView _srcNodeView = pointView._getSourceNodeView();
                        ISankeyNodeView _dstNodeView = pointView._getTargetNodeView();
                        IDataPointStyleOption _srcNodeStyle = _srcNodeView._internalStyle();
                        IDataPointStyleOption _dstNodeStyle = _dstNodeView._internalStyle();

                        IColor _stroke0Color = null;
                        IColor _stroke1Color = null;
                        IColor _fill0Color = null;
                        IColor _fill1Color = null;

                        if (_srcNodeStyle != null && _srcNodeStyle.fill != null) _fill0Color = _OptionUtility._colorFromOption(_srcNodeStyle.fill);
                        if (_srcNodeStyle != null && _srcNodeStyle.stroke != null) _stroke0Color = _OptionUtility._colorFromOption(_srcNodeStyle.stroke);

                        if (_dstNodeStyle != null && _dstNodeStyle.fill != null) _fill1Color = _OptionUtility._colorFromOption(_dstNodeStyle.fill);
                        if (_dstNodeStyle != null && _dstNodeStyle.stroke != null) _stroke1Color = _OptionUtility._colorFromOption(_dstNodeStyle.stroke);

                        // A fill gradient is built only when at least one end node has a fill. A
                        // missing end is filled by the resolver. For example, suppose the source
                        // fill is red, the target has no fill and the node option has no fill. The
                        // gradient then runs from red to the target node's _paletteColor.
                        if (_fill0Color != null || _fill1Color != null)
                        {
                            _fill0Color = _resolvePointColorFromNodeColorOption(_fill0Color, nodeStyleOption, _srcNodeView._paletteColor, true);
                            _fill1Color = _resolvePointColorFromNodeColorOption(_fill1Color, nodeStyleOption, _dstNodeView._paletteColor, true);

                            // When the point color builder does not implement
                            // ISankeyFlowPointColorBuilder, no gradient is made and fill keeps its
                            // earlier value.
                            if (_pointColorBuilder is ISankeyFlowPointColorBuilder _colorBuilder)
                                style.fill = _colorBuilder._createFlowGradientColor(_fill0Color, _fill1Color);
                        }

                        // Stroke follows the same rule as fill, but the resolver falls back to the
                        // node option's stroke instead of its fill.
                        if (_stroke0Color != null || _stroke1Color != null)
                        {
                            _stroke0Color = _resolvePointColorFromNodeColorOption(_stroke0Color, nodeStyleOption, _srcNodeView._paletteColor, false);
                            _stroke1Color = _resolvePointColorFromNodeColorOption(_stroke1Color, nodeStyleOption, _dstNodeView._paletteColor, false);

                            if (_pointColorBuilder is ISankeyFlowPointColorBuilder _colorBuilder)
                                style.stroke = _colorBuilder._createFlowGradientColor(_stroke0Color, _stroke1Color);
                        }
                    }
                    return;

                case SankeyColorMode.None:
                default:
                    break;
            }
        }

        /// <summary>
        /// The color is chosen in this order: the node's own color, then the node option's fill or
        /// stroke depending on isFill, then defaultColor. A null node option goes straight to
        /// defaultColor.
        /// </summary>
        private IColor _resolvePointColorFromNodeColorOption(IColor pointColor, IDataPointStyleOption nodeStyleOption, IColor defaultColor, bool isFill)
        {
            if (pointColor != null) return pointColor;

            if (nodeStyleOption == null) return defaultColor;

            if (isFill && nodeStyleOption.fill != null) return _OptionUtility._colorFromOption(nodeStyleOption.fill);

            if (!isFill && nodeStyleOption.stroke != null) return _OptionUtility._colorFromOption(nodeStyleOption.stroke);

            return defaultColor;
        }

    }
}
