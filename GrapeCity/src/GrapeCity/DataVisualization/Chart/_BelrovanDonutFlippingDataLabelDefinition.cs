/*
 * Turns radial bar points into data labels, but only when the plot's axes are not swapped. For
 * each point, the definition builds a frame from the point's label option (rotation, offset,
 * connecting line) and fills it with a bubble or plain label shape. It then binds the frame to an
 * attachment agent built from the option's placement and position. Each shape gets a junction
 * layouter that picks the middle of the label's left or right edge, whichever lies farthest along
 * the attach info's x direction. The clone marker copies these options field by field so that
 * cloned labels keep the flipping settings.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BelrovanDonutFlippingDataLabelDefinition : _BaseDataLabelDefinition<IGCESDonutFlippingDataLabelOption>
    {
        public _BelrovanDonutFlippingDataLabelDefinition(IPlotDefinition plotDefinition, IGCESDonutFlippingDataLabelOption option)
            : base(plotDefinition, option, OverlayDisplay.Front)
        {
        }

        public override ICloneMaker<IDataLabelOption> dataLabelCloneMarker
        {
            get { return _BELROVANDonutFlippingDataLabelOptionCloneMarker._belroVanDonutFlippingDataLabelOptionCloneMarker as ICloneMaker<IDataLabelOption>; }
        }

        /// <summary>
        /// Returns null whenever a label cannot be drawn: there is no content, the point is not
        /// radial, the axes are swapped, or no shape is built. Otherwise it returns the frame, with
        /// its content and attachment manager set.
        /// </summary>
        public override IDataLabelView _getDataLabelView(IPointView pointView)
        {
            var content = pointView._dataLabel();
            // Swapped axes are rejected here, so the junction layouters below only ever see the
            // unswapped radial layout.
            if (content == null
                || !(pointView is IBarRadialCartesianPointView)
                || pointView._getPlotView()._getDefinition()._plotConfigOption.swapAxes)
            {
                return null;
            }

            var pointView2 = pointView as IBarRadialCartesianPointView;

            // The settings are read from the point view's own text option, not from the option
            // passed to the constructor.
            var dataLabelOption2 = pointView2.text as IGCESDonutFlippingDataLabelOption;

            var frame = _GetFrame(pointView2, dataLabelOption2);
            if (frame != null)
            {
                var shape = _GetShape(content, dataLabelOption2);
                // The single agent carries the option's placement and position. The junction
                // layouters expect the attach info it produces to be the flipping kind.
                var manager = new AttachmentAgentManager(
                    new AttachmentAgent[] {
                        new _BELROVANDonutFlippingPointAttachmentAgent(pointView2, dataLabelOption2.placement, dataLabelOption2.position)
                    });
                if (shape == null)
                {
                    return null;
                }

                frame._setContent(shape);
                frame.BindToManager(manager);

                return frame;
            }

            return null;
        }

        private GeneralPointDataLabelFrame _GetFrame(IPointView pointView, IGCESDonutFlippingDataLabelOption dataLabelOption)
        {
            var r = new GeneralPointDataLabelFrame(pointView, dataLabelOption.connectingLine);
            r.rotate = dataLabelOption.angle;
            r.relativeRotate = dataLabelOption.relativeAngle;
            // If the offset string does not parse to a coordinate, the frame keeps its default x
            // and y offsets.
            var value = AnnotationLib._parseCoordinateValue(dataLabelOption.offset);
            if (value != null)
            {
                r.xOffset = value.x;
                r.yOffset = value.y;
            }

            return r;
        }

        /// <summary>
        /// A bubble is used only when the shape is exactly Bubble; every other shape value falls
        /// through to a plain label. Both kinds share the option's text and background styles.
        /// </summary>
        private ILabelShapePrototype _GetShape(IDataLabelContent content, IGCESDonutFlippingDataLabelOption dataLabelOption)
        {
            if (dataLabelOption.shape == DataLabelShapeType.Bubble)
            {
                var r = new _BubbleLabel(content.text);
                r.textStyle = dataLabelOption.textStyle;
                r.backgroundStyle = dataLabelOption.style;
                r.junctionLayouter = new _BELROVANDonutFlippingBubbleJunctionLayouter(dataLabelOption, r);
                
                return r;
            }
            else
            {
                var r = new _LabelShape(content.text);

                r.junctionLayouter = new _BELROVANDonutFlippingJunctionLayouter(dataLabelOption, r);
                r.textStyle = dataLabelOption.textStyle;
                r.backgroundStyle = dataLabelOption.style;

                return r;
            }
        }

        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            return new _BelrovanDonutFlippingDataLabelOverlayView(plotView, this);
        }
    }  

    public class _BELROVANDonutFlippingDataLabelOptionCloneMarker : ICloneMaker<IDataLabelOption>
    {
        public static readonly _BELROVANDonutFlippingDataLabelOptionCloneMarker _belroVanDonutFlippingDataLabelOptionCloneMarker = new _BELROVANDonutFlippingDataLabelOptionCloneMarker();
        public IDataLabelOption _cloneOf(IDataLabelOption other)
        {
            // The clone starts empty and takes the source's backing option first. The typed fields
            // are then copied over it, so those copied values win.
            var r = new _BELROVANDonutFlippingDataLabelOption(default(JsonElement?), false);
            r._setOption(other.option());

            // The cast throws InvalidCastException if the source option is not the donut flipping
            // kind.
            _Copy((IGCESDonutFlippingDataLabelOption)other, r);

            return r;
        }

        private void _Copy(IGCESDonutFlippingDataLabelOption other, IGCESDonutFlippingDataLabelOption r)
        {
            _DataLabelOptionCloneMaker._dataLabelOptionCloneMaker._copy(other, r);
            r.offset = other.offset;
            r.placement = other.placement;
            r.shape = other.shape;
            r.angle = other.angle;
            r.relativeAngle = other.relativeAngle;
            r.position = other.position;
            // A null connecting line stays null; a non-null one is cloned, not shared, so later
            // edits to the clone do not touch the source.
            r.connectingLine = other.connectingLine == default(ILineStyleOption) ? (ILineStyleOption)default(ILineStyleOption) : (ILineStyleOption)_LineStyleOptionCloneMarker._lineStyleOptionCloneMarker._cloneOf(other.connectingLine);
        }
    }

    public class _BELROVANDonutFlippingBubbleJunctionLayouter : IJunctionLayouter
    {
        private readonly _BubbleLabel _BELROVANDonutFlippingBubbleJunctionLayouter__shape;

        public _BELROVANDonutFlippingBubbleJunctionLayouter(IGCESDonutFlippingDataLabelOption option, _BubbleLabel shape)
        {
            this._BELROVANDonutFlippingBubbleJunctionLayouter__shape = shape;
        }

        /// <summary>
        /// If the info is not the flipping kind, the pointer is forced to Left and the label's
        /// centre is used. Otherwise one of two edge midpoints is chosen.
        /// </summary>
        public IPoint _getJunction(IMatrix matrix, PointAttachInfo info)
        {
            var box = _BELROVANDonutFlippingBubbleJunctionLayouter__shape.Box();
            _BELROVANDonutFlippingPointAttachInfo flippingInfo = (info as _BELROVANDonutFlippingPointAttachInfo);
            if (flippingInfo == null)
            {
                _BELROVANDonutFlippingBubbleJunctionLayouter__shape._setPointerType(BubblePointerType.Left);
                return _MatrixUtility._transformPoint(matrix, box.center, null);
            }

            // Both candidate points are transformed before they are compared, so the comparison
            // happens in the same space as the direction vector.
            var r = _MatrixUtility._transformPoints(matrix, _pointsInAnticlockwise(box));
            // When the x direction points inward, it is reversed. This makes the junction land on
            // the edge facing the point, not the outer one.
            if (flippingInfo.xDirIsInside)
            {
                return _farthestPoint(r, flippingInfo.xDir.reverse()).point();
            }
            else
            {
                return _farthestPoint(r, flippingInfo.xDir).point();
            }
        }

        /// <summary>
        /// Only the left-middle and right-middle points are listed. The right one is pushed out by
        /// the pointer height so that it sits at the tip of a right-side pointer.
        /// </summary>
        private List<IPoint> _pointsInAnticlockwise(IRectangle box)
        {
            double pointerHeight = _BELROVANDonutFlippingBubbleJunctionLayouter__shape.pointerSize.height;
            return new List<IPoint>
                   {
                       new Point(box.left, box.top+box.height/2.0),
                       new Point(box.right+pointerHeight, box.top+box.height/2.0),
                   };
        }

        /// <summary>
        /// Takes the point with the largest dot product with the direction. For example, with
        /// direction (1,0) and points (0,5) and (12,5), the dots are 0 and 12, so index 1 wins.
        /// Because the test is strictly greater, a tie keeps the earlier point.
        /// </summary>
        private Vector _farthestPoint(List<IPoint> points, Vector direction)
        {
            int index = 0;
            var result = double.MinValue;
            Vector directionVector = new Vector(0, 0);
            for (var i = 0; i < points.Count; i++)
            {
                var p = points[i];
                var v = direction.dot(new Vector(p.x, p.y));
                if (v > result)
                {
                    index = i;
                    result = v;
                    directionVector.X = p.x;
                    directionVector.Y = p.y;
                }
            }

            // Setting the pointer type here is a side effect of the lookup: the chosen index,
            // shifted by 2, sets the bubble's pointer so that it sits on the side of the junction.
            _BELROVANDonutFlippingBubbleJunctionLayouter__shape._setPointerTypeWithIndex(index + 2);
            return directionVector;
        }
    }

    public class _BELROVANDonutFlippingJunctionLayouter : IJunctionLayouter
    {
        private readonly _LabelShape _shape;
        public _BELROVANDonutFlippingJunctionLayouter(IGCESDonutFlippingDataLabelOption option, _LabelShape shape)
        {
            this._shape = shape;
        }

        /// <summary>
        /// Uses the same selection as the bubble layouter, through the shared farthest-point
        /// helper, but never changes the shape's pointer.
        /// </summary>
        public IPoint _getJunction(IMatrix matrix, PointAttachInfo info)
        {
            var box = _shape.Box();
            _BELROVANDonutFlippingPointAttachInfo flippingInfo = (info as _BELROVANDonutFlippingPointAttachInfo);
            if (flippingInfo == null)
            {
                return _MatrixUtility._transformPoint(matrix, box.center, null);
            }

            var r = _MatrixUtility._transformPoints(matrix, _pointsInAnticlockwise(box));
            if (flippingInfo.xDirIsInside)
            {
                return Vector.farthestPoint(r, flippingInfo.xDir.reverse()).point();
            }
            else
            {
                return Vector.farthestPoint(r, flippingInfo.xDir).point();
            }
        }

        /// <summary>
        /// Without a pointer, both candidates are exact edge midpoints of the label box.
        /// </summary>
        private List<IPoint> _pointsInAnticlockwise(IRectangle box)
        {
            return new List<IPoint>
                   {
                       new Point(box.left, box.top+box.height/2.0),
                       new Point(box.right, box.top+box.height/2.0),
                   };
        }
    }

    /// <summary>
    /// Adds no behaviour of its own; all overlay handling comes from the base data label overlay
    /// view.
    /// </summary>
    public class _BelrovanDonutFlippingDataLabelOverlayView : _BaseDataLabelOverlayView<IPlotView, IDataLabelDefinition>
    {
        public _BelrovanDonutFlippingDataLabelOverlayView(IPlotView plotView, IDataLabelDefinition definition)
            : base(plotView, definition)
        {

        }
    }
}
