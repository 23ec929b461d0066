/*
 * Builds, lays out, draws and hit-tests one text label for each visible stack cluster of a
 * cartesian plot. useData rebuilds the frame list. Each frame gets text from a template evaluated
 * against its cluster (the default template is "{Sum}"), a label shape styled from the option, an
 * optional offset, and an attachment manager holding a radial and a rect agent. Layout first lays
 * out every frame. It then re-lays out, as Inside, any Auto-positioned label that sticks out of
 * the inner plot area by more than half a unit, and finally shifts every label back inside the
 * plot's outline rectangle. Drawing and hit testing skip frames marked as overlapped, and the
 * union of all frame boxes is exposed through IBoxBounded.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using System.Runtime;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BelrovanBarCartesianClusterDataLabelOverlayView : _BaseOverlayView<ICartesianPlotView, IBelrovanDataLabelDefinition>, IBoxBounded, IQueryInterface
    {
        /// <summary>
        /// Returns the base class's _definition; callers use it to read the data label option.
        /// </summary>
        public IBelrovanDataLabelDefinition _belrovanClusterLabelOverlayDefinition()
        {
            return this._definition;
        }

        /// <summary>
        /// Replaced as a whole by useData and read by layout, drawing, hit testing and box(); until
        /// useData runs it is empty, so nothing is drawn.
        /// </summary>
        List<_BELROVANClusterLabelFrame> _clusterFrames = new List<_BELROVANClusterLabelFrame>();

        public _BelrovanBarCartesianClusterDataLabelOverlayView(ICartesianPlotView ownerView, IBelrovanDataLabelDefinition definition)
            : base(ownerView, definition)
        {

        }

        /// <summary>
        /// Left empty because the labels live as frames in _clusterFrames rather than as item
        /// views.
        /// </summary>
        public override void _buildOverlayItemViews()
        {
        }

        public override void useData()
        {
            // Assigning a new list rather than appending means frames built from earlier data do
            // not survive a data change.
            this._clusterFrames = _getClusterFrames();
        }

        private List<_BELROVANClusterLabelFrame> _getClusterFrames()
        {
            var clusterFrames = new List<_BELROVANClusterLabelFrame>();

            var clusterViews = BELROVANClusterLabelUtil.extractStackClusterView(this._ownerView);

            // A null cluster list yields no frames, so the overlay draws nothing and box() returns
            // null.
            if (clusterViews == null)
            {
                return clusterFrames;
            }

            foreach (var clusterView in clusterViews)
            {
                // Hidden clusters and clusters whose template produces no text give null, so the
                // frame list can be shorter than the cluster list.
                var frame = this._getClusterFrame(clusterView);
                if (frame != null)
                {
                    ArrayExtension.push(clusterFrames, frame);
                }
            }

            return clusterFrames;
        }

        private _BELROVANClusterLabelFrame _getClusterFrame(IStackClusterView stackClusterView)
        {
            // The default formatter is rebuilt for each cluster from the overlay definition's
            // plugin collection.
            IStringFormatting stringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, this._definition._pluginCollection);
            return _getClusterFrame(stackClusterView, stringFormatting);
        }

        private _BELROVANClusterLabelFrame _getClusterFrame(IStackClusterView stackClusterView, IStringFormatting stringFormatting)
        {
            // Hidden clusters get no label at all.
            if (!stackClusterView._visible())
            {
                return null;
            }

            var labelOption = this._belrovanClusterLabelOverlayDefinition()._option;

            string labelText = _getLabelText(stackClusterView, labelOption, stringFormatting);
            // A null text means the template produced no lines, so no frame is created.
            if (labelText == null)
            {
                return null;
            }

            // The shape is built before the frame because the frame takes it as its content.
            IGCESLabelShapePrototype labelShape = _getLabelShape(labelText, labelOption);

            var clusterLabelFrame = _getClusterLabel((IPlotView)stackClusterView._plotView(), labelText, labelShape, labelOption);
            if (clusterLabelFrame == null)
            {
                return null;
            }

            // Both agents share the same cluster, option and shape, and are passed to the manager
            // in this order: radial, then rect.
            IAttachmentAgentManager attachmentAgentManager = new AttachmentAgentManager(new AttachmentAgent[]
            {
                new _BELROVANRadialClusterAttachmentAgent(stackClusterView, labelOption, labelShape),
                new _BELROVANRectClusterAttachmentAgent(stackClusterView, labelOption, labelShape)
            });

            if (labelShape == null)
            {
                return null;
            }

            // The frame is returned only after the manager has been bound to it.
            clusterLabelFrame._bind(attachmentAgentManager);

            return clusterLabelFrame;
        }

        private string _getLabelText(IStackClusterView stackClusterView, IGCESDataLabelOption labelOption, IStringFormatting stringFormatting)
        {
            string templateText;

            // With no template set, the cluster is labelled through the "{Sum}" template.
            if (labelOption.template != null)
            {
                templateText = labelOption.template;
            }
            else
            {
                templateText = "{Sum}";
            }

            string textTemplate = templateText;

            var templateSyntaxEngine = _TemplateSyntaxEngine._defaultSyntaxEngine();
            var exp = templateSyntaxEngine.parse(textTemplate);
            // The expression is evaluated against this proxy, which wraps the cluster and the
            // formatter built in _getClusterFrame.
            var proxy = new _ClusterLabelTextProxy(stackClusterView, stringFormatting);

            // Plugins here come from the owner view's definition, while the formatter was built
            // from the overlay definition's plugin collection.
            var plugins = this._ownerView._getDefinition()._plotConfigOption.plugins;
            var configCollection = this._ownerView._getDefinition()._pluginCollection;
            var labelText = templateSyntaxEngine.evaluate(exp, proxy, plugins, configCollection);
            List<string> textList = _getTemplateList(labelText);

            // Lines are rejoined with "\n"; an empty list returns null, which stops the frame from
            // being built.
            if (textList != null && textList.Count > 0)
            {
                return ArrayExtension.join(textList, "\n");
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Splits the evaluated text on "\n" and rebuilds each line by concatenating the values of
        /// its parsed string objects; for example "A\nB" gives two entries, each rebuilt from its
        /// own parse.
        /// </summary>
        private List<string> _getTemplateList(string labelText)
        {
            List<string> templateList = new();

            // A null evaluation result gives an empty list, which _getLabelText turns into null.
            if (labelText == null)
            {
                return templateList;
            }

            templateList = StringExtension.split(labelText, "\n");

            for (int i = 0; i < templateList.Count; i++)
            {
                List<IStringObject> allStringObjects = StringObject._parse(ArrayExtension.@get(templateList, i));
                string lineText = "";

                foreach (var item in allStringObjects)
                {
                    lineText += item.value;
                }

                // Each entry is overwritten in place, so line order is kept.
                ArrayExtension.@set(templateList, i, lineText);
            }

            return templateList;
        }

        private _BELROVANClusterLabelFrame _getClusterLabel(IPlotView plotView, string content, IGCESLabelShapePrototype labelShape, IGCESDataLabelOption labelOption)
        {
            _BELROVANClusterLabelFrame clusterLabel = new(plotView, content, labelOption);
            clusterLabel._setContent(labelShape);
            // When the offset cannot be parsed, the frame keeps its own default offsets.
            ICoordinateValue offsetValue = AnnotationLib._parseCoordinateValue(labelOption.offset);
            if (offsetValue != null)
            {
                clusterLabel.xOffset = offsetValue.x;
                clusterLabel.yOffset = offsetValue.y;
            }

            // The frame's shape is overridden only when the option names shape content.
            if (labelOption.shape.content != null)
            {
                clusterLabel.shape = labelOption.shape.content;
            }
            return clusterLabel;
        }

        private IGCESLabelShapePrototype _getLabelShape(string content, IGCESDataLabelOption option)
        {
            _BELROVANLabelShape labelShape = new(content);
            labelShape.textStyle = option.textStyle;
            labelShape.backgroundStyle = option.style;
            // labelCenter and shapeScale are read as arrays whose first and second elements are
            // passed, in that order, to the shape.
            if (option.shape.labelCenter != null)
            {
                labelShape._setShapeLocation((double)ArrayExtension.@get(option.shape.labelCenter, 0), (double)ArrayExtension.@get(option.shape.labelCenter, 1));
            }
            if (option.shape.shapeScale != null)
            {
                labelShape._setShapeScale((double)ArrayExtension.@get(option.shape.shapeScale, 0), (double)ArrayExtension.@get(option.shape.shapeScale, 1));
            }
            // The position is applied after the styles and the shape geometry.
            labelShape._position(option.position);
            return labelShape;
        }

        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            // Every frame must be laid out before the two passes below read its box.
            foreach (_BELROVANClusterLabelFrame clusterLabelFrame in _clusterFrames)
            {
                clusterLabelFrame._layoutLabel(render, context);
            }

            // Bounding runs before shifting, so the shift makes the final correction against the
            // outline.
            _boundDataLabelIntoPlotViewArea(render, _ownerView, _clusterFrames, context);
            _shiftDataLabelIntoPlotViewArea(render, _ownerView, _clusterFrames, context);
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            if (!context._renderLabel)
            {
                return;
            }
            // Overlap must be checked before the loop, because the loop reads the flag this call
            // sets; the owner view's overlappingLabels setting decides how overlaps are treated.
            _LabelOverlapChecker._checkOverlap(context, this._clusterFrames, this._ownerView._dataPointDataLabelOption().overlappingLabels);

            foreach (_BELROVANClusterLabelFrame clusterLabel in _clusterFrames)
            {
                if (clusterLabel._getOverlap())
                {
                    continue;
                }

                clusterLabel._render(render, context);
            }
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Only the overlay's own z level is tested.
            if (this._zLevel != currentZLevel)
            {
                return null;
            }

            // Walking the frames in reverse tests the last frame first, and that is the frame
            // drawn last.
            foreach (var clusterFrame in ArrayExtension.reverse(ArrayExtension.concat(this._clusterFrames)))
            {
                // Overlapped frames are not drawn, so they cannot be hit either.
                if (clusterFrame == null || clusterFrame._getOverlap())
                {
                    continue;
                }

                var result = clusterFrame._hitTest(point, currentZLevel, prediction);
                if (result == null)
                {
                    continue;
                }

                return result;
            }

            return null;
        }

        public IRectangle box()
        {
            List<IRectangle> clusterRectangles = new List<IRectangle>();

            foreach (var clusterFrame in this._clusterFrames)
            {
                // Frames that do not expose IBoxBounded are left out of the union.
                IBoxBounded boxBounded = clusterFrame.queryInterface("IBoxBounded") as IBoxBounded;
                if (boxBounded == null)
                {
                    continue;
                }

                ArrayExtension.push(clusterRectangles, boxBounded.box());
            }

            // Returns null rather than an empty rectangle when no frame has a box.
            if (clusterRectangles.Count <= 0)
            {
                return null;
            }

            return _RectangleUtility._unionOfRectangles(ArrayExtension.toArray(clusterRectangles));
        }

        public override IQueryInterface queryInterface(string name)
        {
            return name switch
            {
                "IBoxBounded" => BoxBounded._pack(this),
                _ => base.queryInterface(name),
            };
        }


        /// <summary>
        /// Bounding algorithm
        /// </summary>
        private void _boundDataLabelIntoPlotViewArea(IRender render, ICartesianPlotView plotView, List<_BELROVANClusterLabelFrame> clusterFrames, IRenderContext context)
        {
            IRectangle plotAreaRectangle = context._innerPlotAreaRect;
            if (plotAreaRectangle == null)
            {
                return;
            }
            // Index 0 is top, 1 right, 2 bottom and 3 left, as used below. For example, with the
            // plot top at 10, a box top of 9.6 is within tolerance (0.4), but 9.4 is out (0.6).
            List<double> tolerances = new List<double>
            {
                0.5,
                0.5,
                0.5,
                0.5
            };
            // Without swapped axes only top and bottom overflow is checked; with swapped axes only
            // left and right.
            bool swapAxes = plotView._swapAxes();
            foreach (_BELROVANClusterLabelFrame clusterFrame in clusterFrames)
            {
                // Labels with an explicit position are never moved inside.
                if (clusterFrame.option.position != BELROVANPosition.Auto)
                {
                    continue;
                }
                IRectangle box = clusterFrame.box();
                if (box == null)
                {
                    continue;
                }

                bool outOfArea;
                if (!swapAxes)
                {
                    outOfArea = plotAreaRectangle.top - box.top > ArrayExtension.@get(tolerances, 0)
                        || box.bottom - plotAreaRectangle.bottom > ArrayExtension.@get(tolerances, 2);
                }
                else
                {
                    outOfArea = plotAreaRectangle.left - box.left > ArrayExtension.@get(tolerances, 3)
                        || box.right - plotAreaRectangle.right > ArrayExtension.@get(tolerances, 1);
                }

                if (!outOfArea)
                {
                    continue;
                }

                ((IRotatableLabelShapePrototype)clusterFrame._getContent())._position(BELROVANPosition.Inside);
                // The shape is set to Inside only for this re-layout and then set back to Auto, so
                // the next layout pass starts from Auto again.
                clusterFrame._layoutLabel(render, context);
                ((IRotatableLabelShapePrototype)clusterFrame._getContent())._position(BELROVANPosition.Auto);
            }
        }

        /// <summary>
        /// Shifting algorithm
        /// </summary>
        private void _shiftDataLabelIntoPlotViewArea(IRender render, ICartesianPlotView plotView, List<_BELROVANClusterLabelFrame> clusterFrames, IRenderContext context)
        {
            // Without an outline rectangle no shifting happens.
            IRectangle outlineRectangle = plotView._getOutlineRectangle();
            if (outlineRectangle == null)
            {
                return;
            }
            foreach (_BELROVANClusterLabelFrame clusterFrame in clusterFrames)
            {
                IRectangle box = clusterFrame.box();
                if (box == null)
                {
                    continue;
                }
                double offsetX = 0.0;
                double offsetY = 0.0;
                // Top takes precedence over bottom, so a box taller than the outline ends up
                // aligned to the top. For example, with the outline running from 0 to 100 and the
                // box from -5 to 20, offsetY is 5.
                if (box.top < outlineRectangle.top)
                {
                    offsetY = outlineRectangle.top - box.top;
                }
                else if (box.bottom > outlineRectangle.bottom)
                {
                    offsetY = outlineRectangle.bottom - box.bottom;
                }

                // For example, with the outline's right edge at 100 and a box spanning 90 to 110,
                // offsetX is -10. Left takes precedence over right in the same way as top over
                // bottom.
                if (box.left < outlineRectangle.left)
                {
                    offsetX = outlineRectangle.left - box.left;
                }
                else if (box.right > outlineRectangle.right)
                {
                    offsetX = outlineRectangle.right - box.right;
                }
                // Translation runs for every frame with a box, even when both offsets are zero.
                clusterFrame._translate(offsetX, offsetY);
            }
        }
    }
}
