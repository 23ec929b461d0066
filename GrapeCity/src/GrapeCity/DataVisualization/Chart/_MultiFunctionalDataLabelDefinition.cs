/*
 * Builds the label view for a single point from three parts: a frame placed at the point, a label
 * shape holding the text, and an attachment agent that binds them. The overlay view for the whole
 * plot comes from the same definition, and these labels are drawn in front of the plot.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _MultiFunctionalDataLabelDefinition : _BaseDataLabelDefinition<IMultiFunctionalDataLabelOption>
    {
        public _MultiFunctionalDataLabelDefinition(IPlotDefinition plotDefinition, IMultiFunctionalDataLabelOption option)
            : base(plotDefinition, option, OverlayDisplay.Front)
        {
        }

        public override ICloneMaker<IDataLabelOption> dataLabelCloneMarker
        {
            get
            {
                return _MultiFunctionalDataLabelOptionCloneMarker._multiFunctionalDataLabelOptionCloneMarker;
            }
        }

        /// <summary>
        /// If any piece is missing, the point shows no label: no content, a frame that is not a
        /// GeneralPointDataLabelFrame, no shape, or no attachment agent.
        /// </summary>
        public override IDataLabelView _getDataLabelView(IPointView pointView)
        {
            var content = pointView._dataLabel();
            if(content == null)
            {
                return null;
            }

            // The option is read from the point's text. If that is not a multi-functional option,
            // opt is null and is passed to the builders as null.
            var opt = pointView.text as IMultiFunctionalDataLabelOption;
            var frame = _DeafultDataLabelFrameBuilder._getBuilder(pointView, opt)._build() as GeneralPointDataLabelFrame;
            if (frame == null)
            {
                return null;
            }

            var shape = _MultiFunctionalLabelShapeBuilder._build(content, opt);
            var attachmentAgent = _MultiFunctionalDataLabelAttachmentAgentBuilder._build(pointView, opt);
            if (shape == null)
            {
                return null;
            }

            if (attachmentAgent == null)
            {
                return null;
            }
            // Content and agent are attached only after every check passes, so a rejected label
            // leaves the frame unchanged.
            frame._setContent(shape);
            frame.BindToManager(attachmentAgent);
            return frame;
        }

        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            return new _MultiFunctionalDataLabelOverlayView(plotView, this);
        }
    }
}
