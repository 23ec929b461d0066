/*
 * Places data labels for bars drawn on swapped axes in one column beside the plot, and reserves
 * axis room for that column. `_createDataLabelView` builds a frame for each bar point, or funnel
 * point on a swapped plot, with a label shape and an attachment agent. `_preparePadding` measures
 * every frame and stores the y padding that `_yRangePadding` hands out through
 * `IAxialPaddingConsumer`. After the base layout, `_layoutLabelViews` moves each frame's
 * connection point to a shared x, whose side depends on whether the y axis is reversed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _SwappedBarFloatingAxialDataLabelOverlayView
      : _BaseDataLabelOverlayView<IPlotView, IBelrovanSwappedBarFloatingDataLabelDefinition>, IAxialPaddingConsumer, IQueryInterface
    {
        /// <summary>
        /// Null until `_preparePadding` runs. Afterwards it holds two values: 0 and the total
        /// reserved width.
        /// </summary>
        private List<double> _yPadding;

        public _SwappedBarFloatingAxialDataLabelOverlayView(
          IPlotView plotView,
          IBelrovanSwappedBarFloatingDataLabelDefinition definition)
          : base(plotView, definition)
        {
        }

        /// <summary>
        /// This view asks for no padding on the x range.
        /// </summary>
        public List<double> _xRangePadding()
        {
            return null;
        }
        public List<double> _yRangePadding() {
            return _yPadding;
        }
        protected override IDataLabelView _createDataLabelView(IPointView pointView)
        {
            var content = pointView._dataLabel();

            if (content == null)
            {
                return null;
            }

            // Only bar points, or funnel points whose plot swaps axes, get a label here. Every
            // other point returns null.
            if (!(pointView is _BarXyCartesianPointView)
                && !(pointView is _FunnelCartesianPointView funnelPointView
                     && funnelPointView._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._swapAxes()))
            {
                return null;
            }

            // A point's own text option is used when it is of the swapped-bar floating option
            // type; otherwise the definition's option applies.
            var barFloatingOption = (pointView.text as GrapeCity.DataVisualization.Options.IGCESSwappedBarFloatingDataLabelOption) ?? _definition._option;

            GeneralPointDataLabelFrame labelView = _createLabelView(pointView, barFloatingOption);

            if (labelView == null)
            {
                return null;
            }

            var shape = _createLabelShape(content, barFloatingOption);

            // A point that is not a cartesian point gets its frame back with no content set and no
            // attachment manager bound.
            if (!(pointView is ICartesianPointView cartesianPointView))
            {
                return labelView;
            }

            IAttachmentAgentManager agentManager = new AttachmentAgentManager(new AttachmentAgent[]
            {
                new _BELROVANSwappedBarFloatingPointAttachmentAgent(cartesianPointView),
            });

            if (shape == null)
            {
                return null;
            }

            // The content is set before binding, so the frame already holds its shape when the
            // agent manager is attached.
            labelView._setContent(shape);
            labelView.BindToManager(agentManager);

            return labelView;
        }
        private GeneralPointDataLabelFrame _createLabelView(
          IPointView pointView,
          GrapeCity.DataVisualization.Options.IGCESSwappedBarFloatingDataLabelOption option)
        {
            return new GeneralPointDataLabelFrame(pointView, option.connectingLine);
        }

        private ILabelShapePrototype _createLabelShape(
          IDataLabelContent content,
          GrapeCity.DataVisualization.Options.IGCESSwappedBarFloatingDataLabelOption option)
        {
            _LabelShape labelShape = new _LabelShape(content.text);
            labelShape.junctionLayouter = new _BELROVANSwappedBarFloatingJunctionLayouter(option, labelShape);
            labelShape.textStyle = option.textStyle;
            labelShape.backgroundStyle = option.style;
            return labelShape;
        }

        private List<GeneralPointDataLabelFrame> _labelFrames()
        {
            return _labelViews().asArray<GeneralPointDataLabelFrame>();
        }

        /// <summary>
        /// Example: `paddingOutside` 4, `minPaddingInside` 2 and label widths 30 and 50 give {0,
        /// 56}. Each frame's size is refreshed here; `_layoutLabelViews` later reads these widths
        /// without refreshing them.
        /// </summary>
        public void _preparePadding(IRender render)
        {
            GrapeCity.DataVisualization.Options.IGCESSwappedBarFloatingDataLabelOption option = _definition._option;
            double paddingOutside = 0.0;
            if (option.paddingOutside != 0.0)
                paddingOutside = option.paddingOutside;
            double paddingInside = 0.0;
            if (option.minPaddingInside != 0.0)
                paddingInside = option.minPaddingInside;
            double maxWidth = 0.0;
            foreach (GeneralPointDataLabelFrame labelView in _labelFrames())
            {
                labelView._refreshSize(render);
                maxWidth = GrapeCity.DataVisualization.TypeScript.Math.Max(labelView.width, maxWidth);
            }
            // The first element is always 0, so all the reserved room goes into the second value.
            _yPadding = new List<double> { 0.0, paddingInside + paddingOutside + maxWidth };
        }

        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            // The base layout runs first, so the frames have their transform info before their x
            // positions are overwritten.
            base._layoutContent(render, context);
            _layoutLabelViews();
        }

        private void _layoutLabelViews()
        {
            GrapeCity.DataVisualization.Options.IGCESSwappedBarFloatingDataLabelOption option = _definition._option;
            double paddingOutside = 0.0;
            if (option.paddingOutside != 0.0)
                paddingOutside = option.paddingOutside;
            // With a reversed y axis, every label anchors at the owner's left edge plus
            // `paddingOutside`. Only frames whose transform info is `_AnchoredTransformInfo` are
            // moved.
            if ((_ownerView as IBarCartesianPlotView)._yAxisView()._scaleModel._getReversed())
            {
                IRectangle rect = _ownerView._rectangle();
                foreach (GeneralPointDataLabelFrame labelView in _labelFrames())
                {
                    if (labelView._getMatrixTransformInfo() is _AnchoredTransformInfo boundaryTransformInfo)
                        boundaryTransformInfo.connectionPoint.x = rect.left + paddingOutside;
                }
            }
            else
            {
                // Otherwise labels line up at the layout view's right edge minus `paddingOutside`
                // and the widest label. Example: right 500, padding 4 and widest 50 give x = 446
                // for every label.
                double maxWidth = 0.0;
                foreach (GeneralPointDataLabelFrame labelView in _labelFrames())
                    maxWidth = GrapeCity.DataVisualization.TypeScript.Math.Max(labelView.width, maxWidth);
                IRectangle rect = _ownerView._getLayoutView()._rectangle();
                foreach (GeneralPointDataLabelFrame labelView in _labelFrames())
                {
                    if (labelView._getMatrixTransformInfo() is _AnchoredTransformInfo boundaryTransformInfo)
                        boundaryTransformInfo.connectionPoint.x = rect.right - paddingOutside - maxWidth;
                }
            }
        }

        /// <summary>
        /// Adds the `IAxialPaddingConsumer` lookup; every other name is passed to the base class.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == nameof(IAxialPaddingConsumer))
                return this;
            return base.queryInterface(name);
        }

    }
}
