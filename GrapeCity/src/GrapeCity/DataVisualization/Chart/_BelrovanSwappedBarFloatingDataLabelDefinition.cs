/*
 * Defines a data label drawn at the front overlay for swapped bar plots. _getDataLabelView accepts
 * bar xy point views, and funnel point views only when their plot has swapped axes. It builds a
 * frame that carries the connecting line and a label shape whose junction layouter refers to that
 * same shape. It then binds the frame to an attachment manager holding one swapped-bar floating
 * agent. Cloning goes through the matching clone maker, and the overlay view is a
 * _SwappedBarFloatingAxialDataLabelOverlayView.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{

    /// <summary>
    /// _BelrovanSwappedBarFloatingDataLabelDefinition类
    /// </summary>
    public class _BelrovanSwappedBarFloatingDataLabelDefinition : _BaseDataLabelDefinition<IGCESSwappedBarFloatingDataLabelOption>, IBelrovanSwappedBarFloatingDataLabelDefinition
    {
        /// <summary>
        /// 创建一个_BelrovanSwappedBarFloatingDataLabelDefinition对象
        /// </summary>
        public _BelrovanSwappedBarFloatingDataLabelDefinition(IPlotDefinition plotDefinition, IGCESSwappedBarFloatingDataLabelOption option) : base(plotDefinition, option, OverlayDisplay.Front)
        {
        }

        /// <summary>
        /// 获取_BELROVANSwappedBarFloatingDataLabelOptionCloneMarker
        /// </summary>
        public override ICloneMaker<IDataLabelOption> dataLabelCloneMarker => _BELROVANSwappedBarFloatingDataLabelOptionCloneMarker._belroVanSwappedBarFloatingDataLabelOptionCloneMarker;

        /// <summary>
        /// 获取数据标签视图
        /// </summary>
        /// <param name="pointView">pointView参数</param>
        public override IDataLabelView _getDataLabelView(IPointView pointView)
        {
            // A point with no label content gets no view.
            var dataLabel = pointView._dataLabel();
            if (dataLabel == null)
                return null;

            // Bar xy point views pass directly. Any other kind must be a funnel point view in a
            // swapped-axes plot.
            if (!(pointView is _BarXyCartesianPointView))
            {
                // Funnel单独处理
                if (!(pointView is _FunnelCartesianPointView funnelPointView))
                    return null;
                if (!funnelPointView._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()
                    ._swapAxes())
                    return null;
            }

            // The as cast gives null when the point's text option is of another type.
            var option = pointView.text as IGCESSwappedBarFloatingDataLabelOption;
            var dataLabelView = _createDataLabelFrame(pointView, option);

            // Checked before the shape is built, so a missing frame skips all later work.
            if (dataLabelView == null)
                return null;

            var labelShapePrototype = _createLabelShapePrototype(dataLabel, option);

            // A point view that is not cartesian gets the frame back with no content and no
            // attachment agent.
            if (!(pointView is ICartesianPointView))
                return dataLabelView;

            // The manager holds a single agent, which anchors the label at the bar's value end for
            // this point.
            var agentManager = new AttachmentAgentManager(new AttachmentAgent[] { new _BELROVANSwappedBarFloatingPointAttachmentAgent(pointView as ICartesianPointView) });

            // When no shape prototype is made, null is returned even though a frame was built.
            if (labelShapePrototype == null)
                return null;

            // The content is set first, and the frame is then bound to the manager that positions
            // it.
            dataLabelView._setContent(labelShapePrototype);

            dataLabelView.BindToManager(agentManager);

            return dataLabelView;
        }

        /// <summary>
        /// _createDataLabelFrame函数
        /// </summary>
        /// <param name="pointView">pointView参数</param>
        /// <param name="option">option参数</param>
        private GeneralPointDataLabelFrame _createDataLabelFrame(IPointView pointView, IGCESSwappedBarFloatingDataLabelOption option)
        {
            // The connecting line from the option is handed to the frame along with the point
            // view.
            return new GeneralPointDataLabelFrame(pointView, option.connectingLine);
        }

        /// <summary>
        /// _createLabelShapePrototype函数
        /// </summary>
        /// <param name="content">content参数</param>
        /// <param name="option">option参数</param>
        private ILabelShapePrototype _createLabelShapePrototype(IDataLabelContent content, IGCESSwappedBarFloatingDataLabelOption option)
        {
            var prototype = new _LabelShape(content.text);
            // The layouter receives this same prototype, so the junction is computed from this
            // label shape's own box.
            prototype.junctionLayouter =
                new _BELROVANSwappedBarFloatingJunctionLayouter(option, prototype);
            // Text style and background style are taken from the option as given.
            prototype.textStyle = option.textStyle;
            prototype.backgroundStyle = option.style;
            return prototype;
        }

        ///<summary>
        ///_buildOverlayView
        ///</summary>
        ///<param name="plotView">plotView参数</param>
        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            // This definition itself is passed to the overlay view, together with the plot view.
            return new _SwappedBarFloatingAxialDataLabelOverlayView(plotView, this);
        }
    }
}
