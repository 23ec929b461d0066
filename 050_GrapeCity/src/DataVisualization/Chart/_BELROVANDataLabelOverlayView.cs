/*
 * Builds, positions and draws the data labels for a plot's points. Each cartesian or sunburst
 * point with label content gets a frame that holds a styled text shape and three attachment
 * agents. Layout runs the base layout first. Two passes then run on cartesian plots that are not
 * radial or polygonal: Auto labels that spill past the inner plot area are laid out again as
 * Inside, and every frame is shifted back within the outline rectangle. The smart layouter is then
 * initialised with the frames. At draw time the overlap option picks the overlap checker, the
 * smart layouter's callback or plain drawing, and frames flagged as overlapping are skipped.
 */
using GrapeCity.DataVisualization.Chart.Utilities;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BELROVANDataLabelOverlayView : _BaseDataLabelOverlayView<IPlotView, IBelrovanDataLabelDefinition>
    {
        /// <summary>
        /// Built once, on the first layout, from the owner view and the definition option, and
        /// reused after that. Smart drawing calls it, so _layoutContent must run before _drawView.
        /// </summary>
        IGCESLineSmartLayouter ulo;

        public _BELROVANDataLabelOverlayView(IPlotView plotView, IBelrovanDataLabelDefinition definition) : base(plotView, definition) { }

        /// <summary>
        /// Returns null when the point has no label content or is neither a cartesian nor a
        /// sunburst point. It also returns null when no frame is made or the shape prototype is not
        /// an IGCESLabelShapePrototype; otherwise the frame comes back with its agents bound.
        /// </summary>
        protected override IDataLabelView _createDataLabelView(IPointView pointView)
        {
            var dataLabel = pointView._dataLabel();
            if (dataLabel == null)
            {
                return null;
            }

            if (!(pointView is ICartesianPointView) && !(pointView is ISunburstPointView))
            {
                return null;
            }
            var option = pointView.text as GrapeCity.DataVisualization.Options.IGCESDataLabelOption;

            var labelShapePrototype = (_createLabelShapePrototype(dataLabel, pointView, option) as IGCESLabelShapePrototype);

            var view = _createLabelView(pointView, labelShapePrototype, option);
            if (view == null)
            {
                return null;
            }

            // The agents cover radial views, radial symbol points and rectangular views, and all
            // of them share the same point, option and shape.
            var attachmentAgentManager = new AttachmentAgentManager(new AttachmentAgent[] {
                new _BELROVANRadialViewAttachmentAgent(pointView, option, labelShapePrototype),
                new _BELROVANRadialSymbolPointAttachmentAgent(pointView, option, labelShapePrototype),
                new _BELROVANRectViewPointAttachmentAgent(pointView, option, labelShapePrototype)});

            if (labelShapePrototype == null)
            {
                return null;
            }

            if (attachmentAgentManager != null)
            {
                view._bind(attachmentAgentManager);
                return view;
            }

            return null;
        }
        /// <summary>
        /// A parsed offset sets both xOffset and yOffset, and a non-null shape content replaces the
        /// frame's default shape.
        /// </summary>
        private _BELROVANDataLabelFrame _createLabelView(IPointView pointView, IGCESLabelShapePrototype content, GrapeCity.DataVisualization.Options.IGCESDataLabelOption option)
        {
            var view = new _BELROVANDataLabelFrame(pointView, option);
            view._setContent(content);

            var offset = AnnotationLib._parseCoordinateValue(option.offset);
            if (offset != null)
            {
                view.xOffset = offset.x;
                view.yOffset = offset.y;
            }

            if (option.shape.content != null)
            {
                view.shape = option.shape.content;
            }

            return view;
        }
        /// <summary>
        /// labelCenter and shapeScale are read as pairs, index 0 then index 1, and are applied only
        /// when present; the option's position is set last.
        /// </summary>
        private IGCESLabelShapePrototype _createLabelShapePrototype(IDataLabelContent content, IPointView view, GrapeCity.DataVisualization.Options.IGCESDataLabelOption option)
        {
            _BELROVANLabelShape label = new _BELROVANLabelShape(content.text);
            label.textStyle = option.textStyle;
            label.backgroundStyle = option.style;

            if (option.shape.labelCenter != null)
            {
                label._setShapeLocation(option.shape.labelCenter.get(0), option.shape.labelCenter.get(1));
            }

            if (option.shape.shapeScale != null)
            {
                label._setShapeScale(option.shape.shapeScale.get(0), option.shape.shapeScale.get(1));
            }

            label._position(option.position);

            return label;
        }

        private System.Collections.Generic.List<_BELROVANDataLabelFrame> _getLabelViews()
        {
            return _labelViews().asArray();
        }
        /// <summary>
        /// Both correction passes read each frame's box after the base layout, and the layouter is
        /// initialised only after both have moved the frames.
        /// </summary>
        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            base._layoutContent(render, context);
            _preprocessLabelViews(render, _ownerView, _getLabelViews(), context);
            _alignLineWidthByZoomMinScope(render, _ownerView, _getLabelViews(), context);

            if (ulo == null)
            {
                ulo = _BELROVANSmartLayoutBuilder.build(_ownerView, this._definition._option);
            }

            ulo._init(_getLabelViews(), context);
        }
        /// <summary>
        /// Nothing is drawn when the context turns label rendering off; in Smart mode, drawing
        /// happens inside the layouter's callback rather than directly.
        /// </summary>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            if (!context._renderLabel)
            {
                return;
            }

            switch (_ownerView._dataPointDataLabelOption().overlappingLabels)
            {
                case GrapeCity.DataVisualization.Options.OverlappingLabels.HideAll:
                    _LabelOverlapChecker._checkOverlap(context, _labelViews(), GrapeCity.DataVisualization.Options.OverlappingLabels.HideAll);
                    this._drawViewItems(render, context);
                    break;
                // Hide passes its own mode to the checker.
                case GrapeCity.DataVisualization.Options.OverlappingLabels.Hide:
                    _LabelOverlapChecker._checkOverlap(context, _labelViews(), GrapeCity.DataVisualization.Options.OverlappingLabels.Hide);
                    this._drawViewItems(render, context);
                    break;
                case GrapeCity.DataVisualization.Options.OverlappingLabels.Smart:
                    ulo._layout(new ICallback(() =>
                    {
                        this._drawViewItems(render, context);
                    }), context);
                    break;
                default:
                    this._drawViewItems(render, context);
                    break;
            }
        }

        /// <summary>
        /// Frames with the overlap flag set are skipped, and the rest render in list order.
        /// </summary>
        private void _drawViewItems(IRender render, IRenderContext context)
        {
            foreach (var labelView in _getLabelViews())
            {
                if (labelView._getOverlap())
                {
                    continue;
                }
                labelView._render(render, context);
            }
        }

        /// <summary>
        /// True only for cartesian plots whose axis mode is neither Radial nor Polygonal; both
        /// correction passes return early otherwise.
        /// </summary>
        private bool _hasValidAxisMode(IPlotView plotConfig)
        {
            if ((plotConfig as ICartesianPlotView) == null)
            {
                return false;
            }

            var axisMode = plotConfig._getDefinition()._plotConfigOption.axisMode;
            if (axisMode == GrapeCity.DataVisualization.Options.AxisMode.Radial
                || axisMode == GrapeCity.DataVisualization.Options.AxisMode.Polygonal)
            {
                return false;
            }

            return true;
        }

        private void _preprocessLabelViews(IRender render, IPlotView plotConfig, System.Collections.Generic.List<_BELROVANDataLabelFrame> labelViews, IRenderContext context)
        {
            if (!_hasValidAxisMode(plotConfig))
            {
                return;
            }

            IRectangle innerPlotAreaRect = context._innerPlotAreaRect;
            if (innerPlotAreaRect == null)
            {
                return;
            }

            // Tolerance per side, indexed top, right, bottom, left; a box may go up to 0.5 past an
            // edge before it counts as outside.
            System.Collections.Generic.List<double> distanceBlocks = new System.Collections.Generic.List<double>() { 0.5, 0.5, 0.5, 0.5 };
            var swapAxes = (plotConfig as ICartesianPlotView)._swapAxes();

            foreach (_BELROVANDataLabelFrame view in labelViews)
            {
                if (view.option.position != GrapeCity.DataVisualization.Options.BELROVANPosition.Auto)
                {
                    continue;
                }

                IRectangle box = view.box();
                if (box == null)
                {
                    continue;
                }

                bool outOfPlotArea = false;
                // With swapped axes only left and right overflow is tested, otherwise only top and
                // bottom. Example: inner top 50 and box top 49.2 give 0.8 > 0.5, so the label
                // counts as outside.
                if (swapAxes)
                {
                    outOfPlotArea = (innerPlotAreaRect.left - box.left > distanceBlocks.get(3))
                      || (box.right - innerPlotAreaRect.right > distanceBlocks.get(1));
                }
                else
                {
                    outOfPlotArea = (innerPlotAreaRect.top - box.top > distanceBlocks.get(0))
                      || (box.bottom - innerPlotAreaRect.bottom > distanceBlocks.get(2));
                }

                if (!outOfPlotArea)
                {
                    continue;
                }

                ((IRotatableLabelShapePrototype)view._getContent())._position(GrapeCity.DataVisualization.Options.BELROVANPosition.Inside);
                // The position is Inside only for this layout call and is set back to Auto
                // afterwards, so later layouts still treat the label as Auto.
                view._layoutLabel(render, context);
                ((IRotatableLabelShapePrototype)view._getContent())._position(GrapeCity.DataVisualization.Options.BELROVANPosition.Auto);
            }
        }
        /// <summary>
        /// Moves each frame by the smallest offset that puts its box edges back inside the outline
        /// rectangle.
        /// </summary>
        private void _alignLineWidthByZoomMinScope(IRender render, IPlotView plotConfig, System.Collections.Generic.List<_BELROVANDataLabelFrame> labelViews, IRenderContext context)
        {
            if (!_hasValidAxisMode(plotConfig))
            {
                return;
            }

            IRectangle outlineRectangle = (plotConfig as ICartesianPlotView)._getOutlineRectangle();
            if (outlineRectangle == null)
            {
                return;
            }

            foreach (_BELROVANDataLabelFrame view in labelViews)
            {
                IRectangle box = view.box();
                if (box == null)
                {
                    continue;
                }

                double offsetX = 0;
                double offsetY = 0;
                // Left and top are tested after right and bottom, so a box wider or taller than
                // the outline ends up aligned to the left or top edge. Example: outline 0..100 and
                // box 90..110 give offsetX -10, which moves the box to 80..100.
                if (box.right > outlineRectangle.right)
                {
                    offsetX = outlineRectangle.right - box.right;
                }

                if (box.left < outlineRectangle.left)
                {
                    offsetX = outlineRectangle.left - box.left;
                }

                if (box.bottom > outlineRectangle.bottom)
                {
                    offsetY = outlineRectangle.bottom - box.bottom;
                }

                if (box.top < outlineRectangle.top)
                {
                    offsetY = outlineRectangle.top - box.top;
                }

                // Boxes already inside get a zero translation.
                view._translate(offsetX, offsetY);
            }
        }

    }
}
