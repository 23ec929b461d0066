/*
 * Builds data labels for bar points in a cartesian plot whose axes are swapped. The definition
 * checks that a point view has a label, is a bar point view and sits in a swapped plot. It then
 * makes a frame carrying rotation and offset, a plain or bubble shape with its own junction
 * layouter, and a manager holding a single attachment agent. The agent finds the anchor on the bar
 * rectangle from the horizontal and vertical alignment, and the layouter picks the label point
 * that is joined to that anchor. The clone marker copies the alignment fields and deep-clones the
 * connecting line.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Turns one bar point view and a fixed pair of alignments into the anchor point for its label;
    /// all three fields are set once in the constructor.
    /// </summary>
    public class _BELROVANSwappedBarAlignmentPointAttachmentAgent : _PointAttachmentAgent
    {
        private readonly _BarXyCartesianPointView barPointView;
        private readonly SwapBarHAlign horizontalAlign;
        private readonly VAlign verticalAlign;

        protected _BarXyCartesianPointView _pointView()
        {
            return this.barPointView;
        }

        /// <summary>
        /// The obj argument is not read. Polygonal and Radial axis modes always reject, and every
        /// other mode accepts only when the plot swaps its axes.
        /// </summary>
        public override bool _filter(IQueryInterface obj)
        {
            var pointView = _pointView();

            var plotView = pointView._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView() as ICartesianPlotView;
            var axisMode = plotView._getCartesianPlotDefinition()._getAxisMode();

            switch (axisMode)
            {
                case AxisMode.Polygonal:
                    return false;
                case AxisMode.Radial:
                    return false;
                default:
                    return plotView._swapAxes();
            }
        }

        /// <summary>
        /// Uses the stored alignments, so every call for this agent yields the same anchor unless
        /// the bar rectangle changes.
        /// </summary>
        public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
        {
            return _getPointInfo(_pointView(), this.horizontalAlign, this.verticalAlign);
        }

        public _BELROVANSwappedBarAlignmentPointAttachmentAgent(
            _BarXyCartesianPointView pointView, SwapBarHAlign hAlign, VAlign vAlign)
        {
            this.barPointView = pointView;
            this.horizontalAlign = hAlign;
            this.verticalAlign = vAlign;
        }

        /// <summary>
        /// The anchor x comes from hAlign and the anchor y from vAlign, each read from the bar's
        /// rectangle. Any hAlign other than Center or Left, Right included, falls through to
        /// rect.right. Any vAlign other than Middle or Bottom falls through to rect.top.
        /// </summary>
        protected PointAttachInfo _getPointInfo(_BarXyCartesianPointView pointView, SwapBarHAlign hAlign, VAlign vAlign)
        {
            var rect = pointView._rectangle();

            IPoint point = new Point(0, 0);

            // Stack becomes a concrete side. A positive bar on a non-reversed y axis gives Right,
            // and a negative bar on a reversed axis also gives Right. A positive bar on a reversed
            // axis, or a negative bar on a normal one, gives Left. Only the local hAlign copy
            // changes, not the field.
            if (hAlign == SwapBarHAlign.Stack)
            {
                if (pointView._isPositive() == !pointView._getCartesianSeriesView()._getCartesianGroupView()._yAxisView()._scaleModel._getReversed())
                    hAlign = SwapBarHAlign.Right;
                else
                    hAlign = SwapBarHAlign.Left;
            }

            switch (hAlign)
            {
                case SwapBarHAlign.Center:
                    {
                        point.x = rect.center.x;
                    }
                    break;
                case SwapBarHAlign.Left:
                    {
                        point.x = rect.left;
                    }
                    break;
                default:
                    {
                        point.x = rect.right;
                    }
                    break;
            }

            switch (vAlign)
            {
                case VAlign.Middle:
                    {
                        point.y = rect.center.y;
                    }
                    break;
                case VAlign.Bottom:
                    {
                        point.y = rect.bottom;
                    }
                    break;
                default:
                    {
                        point.y = rect.top;
                    }
                    break;
            }

            return new PointAttachInfo(point, Vector.horizon(), Vector.vertical(), Vector.horizon(), Vector.vertical().reverse());
        }
    }

    /// <summary>
    /// Creates the labels with OverlayDisplay.Front and shares one static clone marker for its
    /// options.
    /// </summary>
    public class _BelrovanSwappedBarAlignmentDataLabelDefinition : _BaseDataLabelDefinition<IGCESSwappedBarAlignmentDataLabelOption>
    {
        public _BelrovanSwappedBarAlignmentDataLabelDefinition(IPlotDefinition plotDefinition, IGCESSwappedBarAlignmentDataLabelOption option)
            : base(plotDefinition, option, OverlayDisplay.Front)
        {
        }

        public override ICloneMaker<IDataLabelOption> dataLabelCloneMarker => _BELROVANSwappedBarAlignmentDataLabelOptionCloneMarker._belroVanSwappedBarAlignmentDataLabelOptionCloneMarker;

        /// <summary>
        /// Returns null when the point has no label, is not a bar point view, is in a plot without
        /// swapped axes, or when no shape can be built; only after these checks is a frame
        /// returned.
        /// </summary>
        public override IDataLabelView _getDataLabelView(IPointView pointView)
        {
            var label = pointView._dataLabel();
            if (label == null)
                return null;

            if (!(pointView is _BarXyCartesianPointView))
                return null;

            // The alignment, style and offset options come from the point view's own text, not
            // from the option handed to the constructor.
            var option = (pointView as _BarXyCartesianPointView).text as IGCESSwappedBarAlignmentDataLabelOption;

            {
                if (!(pointView as _BarXyCartesianPointView)._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._swapAxes())
                    return null;
            }

            var frame = _getDataLabelFrame(pointView, option);
            var shape = _getLabelShapePrototype(label, option);

            var layerManager = new AttachmentAgentManager(new AttachmentAgent[]
            {
                new _BELROVANSwappedBarAlignmentPointAttachmentAgent(pointView as _BarXyCartesianPointView, option.hAlign, option.vAlign)
            });

            // The frame and manager are already built at this point, so a null shape discards
            // them.
            if (shape == null)
                return null;

            frame._setContent(shape);
            frame.BindToManager(layerManager);

            return frame;
        }
        /// <summary>
        /// The rotation is always copied from angle. If the offset cannot be parsed into a
        /// coordinate, the frame keeps its default xOffset and yOffset.
        /// </summary>
        private GeneralPointDataLabelFrame _getDataLabelFrame(IPointView pointView, IGCESSwappedBarAlignmentDataLabelOption option)
        {
            GeneralPointDataLabelFrame frame = null;

            {
                frame = new GeneralPointDataLabelFrame(pointView, option.connectingLine);

                frame.rotate = option.angle;

                var offset = AnnotationLib._parseCoordinateValue(option.offset);

                if (offset == null)
                    return frame;

                frame.xOffset = offset.x;
                frame.yOffset = offset.y;
            }

            return frame;
        }
        /// <summary>
        /// The Bubble shape type gets a bubble label with the bubble layouter; every other shape
        /// type gets a plain label shape with the plain layouter. Both take the text style and
        /// background style from the option.
        /// </summary>
        private ILabelShapePrototype _getLabelShapePrototype(IDataLabelContent content, IGCESSwappedBarAlignmentDataLabelOption option)
        {
            if (option.shape == DataLabelShapeType.Bubble)
            {
                var label = new _BubbleLabel(content.text);

                label.textStyle = option.textStyle;
                label.backgroundStyle = option.style;

                label.junctionLayouter = new _BELROVANSwappedBarAlignmentBubbleJunctionLayouter(option, label);

                return label;
            }

            var shape = new _LabelShape(content.text);

            shape.junctionLayouter = new _BELROVANSwappedBarAlignmentJunctionLayouter(option, shape);

            shape.textStyle = option.textStyle;
            shape.backgroundStyle = option.style;

            return shape;
        }

        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            return new _BelrovanSwappedBarAlignmentOverlayView(plotView, this);
        }
    }
    public class _BELROVANSwappedBarAlignmentDataLabelOptionCloneMarker : ICloneMaker<IDataLabelOption>
    {
        public static readonly _BELROVANSwappedBarAlignmentDataLabelOptionCloneMarker _belroVanSwappedBarAlignmentDataLabelOptionCloneMarker = 
            new _BELROVANSwappedBarAlignmentDataLabelOptionCloneMarker();


        /// <summary>
        /// The clone starts as an overlay option built with null and false, takes the source's
        /// underlying option, and then has the fields copied in. If other is not an
        /// IGCESSwappedBarAlignmentDataLabelOption, the cast throws InvalidCastException.
        /// </summary>
        public IDataLabelOption _cloneOf(IDataLabelOption other)
        {
            var c = new _BELROVANSwappedBarAlignmentDataLabelOverlayOption(null, false);
            c._setOption(other.option());

            this._copy((IGCESSwappedBarAlignmentDataLabelOption)other, c);

            return c;
        }

        private void _copy(IGCESSwappedBarAlignmentDataLabelOption source, IGCESSwappedBarAlignmentDataLabelOption target)
        {
            // The shared data label fields are copied first, and the fields specific to swapped
            // bar alignment are added after them.
            _DataLabelOptionCloneMaker._dataLabelOptionCloneMaker._copy(source, target);

            target.offset = source.offset;
            target.hAlign = source.hAlign;
            target.vAlign = source.vAlign;
            target.angle = source.angle;
            target.shape = source.shape;
            // The connecting line is cloned rather than shared, so changing the clone's line style
            // leaves the source unchanged; a null line stays null.
            target.connectingLine = source.connectingLine == null ? null : _LineStyleOptionCloneMarker._lineStyleOptionCloneMarker._cloneOf(source.connectingLine);
        }
    }



    public class _BELROVANSwappedBarAlignmentBubbleJunctionLayouter : IJunctionLayouter
    {
        private readonly IGCESSwappedBarAlignmentDataLabelOption option;
        private readonly _BubbleLabel label;

        public _BELROVANSwappedBarAlignmentBubbleJunctionLayouter(IGCESSwappedBarAlignmentDataLabelOption option, _BubbleLabel shape)
        {
            this.option = option;
            this.label = shape;
        }

        /// <summary>
        /// Middle points the bubble downward and joins at the box center. Bottom picks the pointer
        /// candidate farthest along info.yDir, and any other vAlign picks the one farthest against
        /// it. Picking a candidate also sets the bubble's pointer type as a side effect.
        /// </summary>
        public IPoint _getJunction(IMatrix matrix, PointAttachInfo info)
        {
            var box = this.label.Box();

            switch (option.vAlign)
            {
                case VAlign.Middle:
                    {
                        this.label._setPointerType(BubblePointerType.Bottom);
                        return _MatrixUtility._transformPoint(matrix, box.center);
                    }
                case VAlign.Bottom:
                    {
                        var pointList = _MatrixUtility._transformPoints(matrix, this._getPointerPoints(box));
                        return this._getFarthestPoint(pointList, info.yDir).point();
                    }
                default:
                    {
                        var pointList = _MatrixUtility._transformPoints(matrix, this._getPointerPoints(box));
                        return this._getFarthestPoint(pointList, info.yDir.reverse()).point();
                    }
            }
        }

        /// <summary>
        /// The list order matters because the chosen index is passed to _setPointerTypeWithIndex.
        /// Index 0 is the bottom center pushed down by the pointer height, 1 is the top center, 2
        /// is the left middle, and 3 is the right middle pushed right by the pointer height.
        /// </summary>
        private List<IPoint> _getPointerPoints(IRectangle rect)
        {
            double pointerSizeHigh = this.label.pointerSize.height;
            return new List<IPoint>
            {
                new Point(rect.left + rect.width / 2, rect.bottom + pointerSizeHigh),
                new Point(rect.left + rect.width / 2, rect.top),
                new Point(rect.left, rect.top + rect.height / 2),
                new Point(rect.right + pointerSizeHigh, rect.top + rect.height / 2)
            };
        }

        /// <summary>
        /// Projects each point onto direction and keeps the largest dot product. Because the
        /// comparison is strict, ties keep the earlier index. For example, with direction (0,1) and
        /// y values 10, 0, 5 and 12, index 3 wins. An empty list returns (0,0) and sets pointer
        /// index 0.
        /// </summary>
        private Vector _getFarthestPoint(List<IPoint> points, Vector direction)
        {
            double index = double.MinValue;
            Vector tmpDir = new Vector(0, 0);
            int num = 0;
            for (int i = 0; i < points.Count; i++)
            {
                IPoint point = points.get(i);
                double tmpIndex = direction.dot(new Vector(point.x, point.y));
                if (tmpIndex > index)
                {
                    num = i;
                    index = tmpIndex;
                    tmpDir.X = point.x;
                    tmpDir.Y = point.y;
                }
            }
            this.label._setPointerTypeWithIndex(num);
            return tmpDir;
        }
    }
    public class _BELROVANSwappedBarAlignmentJunctionLayouter : IJunctionLayouter
    {
        private readonly IGCESSwappedBarAlignmentDataLabelOption option;
        private readonly _LabelShape shape;

        public _BELROVANSwappedBarAlignmentJunctionLayouter(IGCESSwappedBarAlignmentDataLabelOption option, _LabelShape shape)
        {
            this.option = option;
            this.shape = shape;
        }

        /// <summary>
        /// Middle joins at the box center. Bottom joins at the top edge's midpoint and any other
        /// vAlign at the bottom edge's midpoint; each point is mapped through the matrix.
        /// </summary>
        public IPoint _getJunction(IMatrix matrix, PointAttachInfo info)
        {
            var box = this.shape.Box();

            switch (this.option.vAlign)
            {
                case VAlign.Middle:
                    {
                        return _MatrixUtility._transformPoint(matrix, box.center);
                    }
                case VAlign.Bottom:
                    {
                        return _MatrixUtility._transformPoint(matrix, new Point(box.left + box.width / 2, box.top));
                    }
                default:
                    {
                        return _MatrixUtility._transformPoint(matrix, new Point(box.left + box.width / 2, box.bottom));
                    }
            }
        }
    }
    /// <summary>
    /// Adds nothing to the base overlay view; _buildOverlayView creates it with the plot view and
    /// this definition.
    /// </summary>
    public class _BelrovanSwappedBarAlignmentOverlayView : _BaseDataLabelOverlayView<IPlotView, IDataLabelDefinition>
    {
        public _BelrovanSwappedBarAlignmentOverlayView(IPlotView plotView, IDataLabelDefinition definition)
            : base(plotView, definition)
        {
        }
    }
}
