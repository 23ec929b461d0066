/*
 * Builds connected data labels for individual chart data points. The plugin accepts only
 * data-point-scoped text options and turns its arguments into a label option, from which it
 * creates a definition. For each point view, the definition builds a frame, then a balloon, bubble
 * or plain label shape, then an attachment agent, and binds them together. The junction layouters
 * pick where on the label box the connecting line meets, using the position option. For bubbles
 * they also set which side the pointer is drawn on. Each layouter keeps a reference to the shape
 * it was built for.
 */
using GrapeCity.DataVisualization.Annotations.Annotation.Draw;
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.Layout;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Makes a point label frame from the option's connecting line, rotation angles and offset.
    /// </summary>
    public class _MultiFunctionalDataLabelFrameBuilder : IDataLabelFrameBuilder
    {
        readonly IPointView pointView;
        readonly IMultiFunctionalDataLabelOption option;
        public _MultiFunctionalDataLabelFrameBuilder(IPointView point, IMultiFunctionalDataLabelOption option)
        {
            pointView = point;
            this.option = option;
        }
        public GeneralPointDataLabelFrame _build()
        {
            var option = this.option;
            var dataLabelFrame = new GeneralPointDataLabelFrame(pointView, this.option.connectingLine);
            dataLabelFrame.rotate = option.angle;
            dataLabelFrame.relativeRotate = option.relativeAngle;
            // When the offset cannot be parsed to a coordinate, the frame keeps whatever offsets
            // it started with.
            var offset = AnnotationLib._parseCoordinateValue(this.option.offset);
            if (offset != null)
            {
                dataLabelFrame.xOffset = offset.x;
                dataLabelFrame.yOffset = offset.y;
            }
            return dataLabelFrame;
        }
    }

    public class _MultiFunctionalJunctionLayouterBuilder
    {
        /// <summary>
        /// Chooses the layouter by the shape's runtime type; any other shape gets null, so it has
        /// no junction layouter.
        /// </summary>
        public static IJunctionLayouter _build(IMultiFunctionalDataLabelOption option, IShapePrototype shape)
        {
            if (shape is _LabelShape) {
                return new _MultiFunctionalJunctionLayouter(option, shape as _LabelShape);
            } else if (shape is _BubbleLabel) {
                return new _MultiFunctionalBubbleJunctionLayouter(option, shape as _BubbleLabel);
            }
            return null;
        }
    }

    public class _MultiFunctionalLabelShapeBuilder
    {
        public static ILabelShapePrototype _build(IDataLabelContent content, IMultiFunctionalDataLabelOption option)
        {

            // Only bubble and plain shapes get a junction layouter; balloons are returned without
            // one.
            switch (option.shape)
            {
                case DataLabelShapeType.Balloon:
                    return new _BalloonLabel(content.text) { textStyle = option.textStyle, backgroundStyle = option.style };

                case DataLabelShapeType.Bubble:
                    var shape = new _BubbleLabel(content.text);
                    shape.textStyle = option.textStyle;
                    shape.backgroundStyle = option.style;
                    shape.junctionLayouter = _MultiFunctionalJunctionLayouterBuilder._build(option, shape);
                    return shape;

                default:
                    var normal = new _LabelShape(content.text);
                    // The layouter's constructor only stores the shape and reads its box later, so
                    // setting the styles afterwards still affects the junction.
                    normal.junctionLayouter = _MultiFunctionalJunctionLayouterBuilder._build(option, normal);
                    normal.textStyle = option.textStyle;
                    normal.backgroundStyle = option.style;
                    return normal;
            }
        }
    }

    /// <summary>
    /// Works like the plain-label layouter, but also moves the bubble's pointer to the side the
    /// junction was chosen on.
    /// </summary>
    public class _MultiFunctionalBubbleJunctionLayouter : IJunctionLayouter
    {
        readonly IMultiFunctionalDataLabelOption option;
        readonly _BubbleLabel shape;

        public _MultiFunctionalBubbleJunctionLayouter(IMultiFunctionalDataLabelOption option, _BubbleLabel shape)
        {
            this.option = option;
            this.shape = shape;
        }

        /// <summary>
        /// Default uses the box centre and forces a bottom pointer. Inside takes the transformed
        /// candidate lying farthest along the point's y direction. Any other position uses the
        /// reversed direction, so the label is met from the opposite side.
        /// </summary>
        public IPoint _getJunction(IMatrix matrix, PointAttachInfo info)
        {
            var box = this.shape._box();
            switch (option.position)
            {
                case AnnotationPosition.Default:
                    this.shape._setPointerType(BubblePointerType.Bottom);
                    return _MatrixUtility._transformPoint(matrix, box.center, null);
                case AnnotationPosition.Inside:
                    return farthestPoint(_MatrixUtility._transformPoints(matrix, _candidateRects(box)), info.yDir).point();
                default:
                    return farthestPoint(_MatrixUtility._transformPoints(matrix, _candidateRects(box)), info.yDir.reverse()).point();
            }
        }

        /// <summary>
        /// Candidates are bottom, top, left and right midpoints in this order; their index is what
        /// sets the pointer type. The bottom and right points are pushed out by the pointer height.
        /// </summary>
        List<IPoint> _candidateRects(IRectangle block)
        {
            var pointerSize = this.shape.pointerSize.height;
            var candidates = new List<IPoint>
            {
                new Point(block.left + block.width / 2, block.bottom + pointerSize),
                new Point(block.left + block.width / 2, block.top),
                new Point(block.left, block.top + block.height / 2),
                new Point(block.right + pointerSize, block.top + block.height / 2),
            };
            return candidates;
        }
        /// <summary>
        /// Projects each point onto the basis with a dot product and keeps the largest. Ties keep
        /// the earlier index because the test is strict. Example: basis (0,-1) with y values 10, 0,
        /// 5, 5 gives -10, 0, -5, -5, so index 1 wins. An empty list returns (0,0) with index 0.
        /// </summary>
        Vector farthestPoint(List<IPoint> points, Vector basis)
        {
            var maximum = double.MinValue;
            var result = new Vector(0, 0);
            var maximumIndex = 0;
            for (var i = 0; i < points.Count; i++)
            {
                var p = points.@get(i);
                var distance = basis.dot(new Vector(p.x, p.y));
                if (distance > maximum)
                {
                    maximumIndex = i;
                    maximum = distance;
                    result.x = p.x;
                    result.y = p.y;
                }
            }

            // Side effect: computing a junction also changes the shape's pointer direction.
            this.shape._setPointerTypeWithIndex(maximumIndex);
            return result;
        }
    }

    public class _MultiFunctionalJunctionLayouter : IJunctionLayouter
    {
        readonly IMultiFunctionalDataLabelOption option;
        readonly _LabelShape shape;

        public _MultiFunctionalJunctionLayouter(IMultiFunctionalDataLabelOption option, _LabelShape shape)
        {
            this.option = option;
            this.shape = shape;
        }

        /// <summary>
        /// The same position rules as the bubble layouter, but the pointer is left untouched and
        /// the shared vector helper does the projection.
        /// </summary>
        public IPoint _getJunction(IMatrix matrix, PointAttachInfo info)
        {
            var box = shape._box();
            switch (option.position)
            {
                case AnnotationPosition.Default:
                    return _MatrixUtility._transformPoint(matrix, box.center, null);
                case AnnotationPosition.Inside:
                    return Vector.farthestPoint(_MatrixUtility._transformPoints(matrix, _candidateRects(box)), info.yDir).point();
                default:
                    return Vector.farthestPoint(_MatrixUtility._transformPoints(matrix, _candidateRects(box)), info.yDir.reverse()).point();
            }
        }

        /// <summary>
        /// Edge midpoints of the untransformed box; the matrix is applied by the caller.
        /// </summary>
        List<IPoint> _candidateRects(IRectangle block)
        {
            return new List<IPoint>
            {
                new Point(block.left + block.width / 2, block.top),
                new Point(block.left, block.top + block.height / 2),
                new Point(block.right, block.top + block.height / 2),
                new Point(block.left + block.width / 2, block.bottom),
            };
        }
    }

    /// <summary>
    /// Definition drawn as a front overlay; it supplies the clone maker, the per-point label views
    /// and the overlay view.
    /// </summary>
    public class _MultiFunctionalDataLabelDefinition : _BaseDataLabelDefinition<IMultiFunctionalDataLabelOption>
    {
        public _MultiFunctionalDataLabelDefinition(IPlotDefinition plotDefinition, IMultiFunctionalDataLabelOption option)
            : base(plotDefinition, option, OverlayDisplay.Front)
        {
        }

        public override ICloneMaker<IDataLabelOption> dataLabelCloneMarker => _MultiFunctionalDataLabelOptionCloneMarker._multiFunctionalDataLabelOptionCloneMarker;

        /// <summary>
        /// Returns null, so no label is shown for the point, when it has no label content, no
        /// frame, no shape or no attachment agent.
        /// </summary>
        public override IDataLabelView _getDataLabelView(IPointView pointView)
        {
            var content = pointView._dataLabel();
            if (content == null)
            {
                return null;
            }

            // The point's own text option is used instead of the definition's option, so each
            // point can carry different settings.
            var labelOption = pointView.text as IMultiFunctionalDataLabelOption;
            var dataLabelFrame = _DeafultDataLabelFrameBuilder._getBuilder(pointView, labelOption)._build();
            if (dataLabelFrame == null)
            {
                return null;
            }

            var shape = _MultiFunctionalLabelShapeBuilder._build(content, labelOption);
            var attachmentAgent = _MultiFunctionalDataLabelAttachmentAgentBuilder._build(pointView, labelOption);
            if (shape == null || attachmentAgent == null)
            {
                return null;
            }
            // Content is set before the agent is bound, so binding sees the finished shape.
            dataLabelFrame._setContent(shape);
            dataLabelFrame._bind(attachmentAgent);
            return dataLabelFrame;
        }

        public override IOverlayView _buildOverlayView(IPlotView plotView) => new _MultiFunctionalDataLabelOverlayView(plotView, this);
    }

    /// <summary>
    /// Plugin registered as "MultiFunctional" of type "DataLabelPlugin" with priority 10.
    /// </summary>
    public class MultiFunctionalDataLabelPlugin : IDataLabelDefinitionBuilder, IQueryInterface, IPlugin
    {
        public MultiFunctionalDataLabelPlugin()
        {
            name = "MultiFunctional";
            type = "DataLabelPlugin";
            priority = 10;
        }

        /// <summary>
        /// Shared instance for callers that do not need their own plugin.
        /// </summary>
        public static readonly MultiFunctionalDataLabelPlugin defaultPlugin = new MultiFunctionalDataLabelPlugin();

        /// <summary>
        /// Declines with null unless the text option's scope is exactly "DataPoint" and plugin
        /// options are present.
        /// </summary>
        public IDataLabelDefinition _buildDataLabelDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option, IConfigPluginOption pluginOption)
        {
            if (option.scope != "DataPoint" || pluginOption == null)
            {
                return null;
            }
            var value = pluginOption.arguments;

            IMultiFunctionalDataLabelOption labeOption;
            // Arguments that already implement the label option are used as they are. Otherwise
            // they are wrapped in an overlay option built from their raw option, which is null
            // when the arguments are null.
            if (value is IMultiFunctionalDataLabelOption)
            {
                labeOption = value as IMultiFunctionalDataLabelOption;
            }
            else
            {
                var overlayOption = new _MultiFunctionalDataLabelOverlayOption(value?.option(), false);
                labeOption = overlayOption;
            }

            // The resolved option must also be data-point scoped; the wrapped form may carry a
            // different scope.
            if (labeOption.scope != "DataPoint")
            {
                return null;
            }

            return new _MultiFunctionalDataLabelDefinition(plotDefinition, labeOption);
        }

        public string name { get; private set; }

        public string type { get; private set; }
        public double priority { get; private set; }

        /// <summary>
        /// Exposes this object only under the exact names "IPlugin" and
        /// "IDataLabelDefinitionBuilder", since string switch matching is case-sensitive; any other
        /// name returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "IDataLabelDefinitionBuilder":
                    return this;
                default:
                    return null;
            }
        }
    }
}
