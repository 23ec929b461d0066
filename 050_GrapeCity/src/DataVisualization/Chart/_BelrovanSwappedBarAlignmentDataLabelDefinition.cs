namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents data label definition for bar rendered by gc element system. 
    /// <para>
    /// The data label option directly controls the properties of this class. 
    /// </para>
    /// </summary>
    public class _BelrovanSwappedBarAlignmentDataLabelDefinition: _BaseDataLabelDefinition<GrapeCity.DataVisualization.Options.IGCESSwappedBarAlignmentDataLabelOption> {

        /// <summary>
        /// Creates a new _BelrovanSwappedBarAlignmentDataLabelDefinition using plot definition and data label option. 
        /// </summary>
        /// <param name="plotDefinition"> Indicates the plot definition which owns this data label definition. Set to null if the data label is not in a plot. </param>
        /// <param name="option"> Stores original option data which influences this data label definition. Cannot be null. </param>
        public _BelrovanSwappedBarAlignmentDataLabelDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IGCESSwappedBarAlignmentDataLabelOption option)
            :base(plotDefinition, option, GrapeCity.DataVisualization.Options.OverlayDisplay.Front){
        }

        /// <summary>
        /// Gets the data label option clone marker on which clone operations are based.  
        /// </summary>
        public override ICloneMaker<GrapeCity.DataVisualization.Options.IDataLabelOption> dataLabelCloneMarker { get{
return GrapeCity.DataVisualization.Chart._BELROVANSwappedBarAlignmentDataLabelOptionCloneMarker._belroVanSwappedBarAlignmentDataLabelOptionCloneMarker;}}

        /// <summary>
        /// Gets the data label view using point view. 
        /// </summary>
        /// <param name="pointView"> Indicates the point view that owns this data label .</param>
        /// <returns>The data label view of this data label definition. </returns>
        public override IDataLabelView _getDataLabelView(IPointView pointView) {
            // A null result means no label is drawn for this point: no label content, a point that
            // isn't a bar, or axes that are not swapped.
            IDataLabelContent content = pointView._dataLabel();

            if (content == null) {
                return null;
            }
            if (!((object)pointView is _BarXyCartesianPointView)) {
                return null;
            }
            if (!((object)pointView as _BarXyCartesianPointView)._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._swapAxes()) {
                return null;
            }

            // The option comes from the point's text and is used below without a null check, so it
            // must hold a swapped bar alignment option.
            var option = ((_BarXyCartesianPointView)pointView).text as GrapeCity.DataVisualization.Options.IGCESSwappedBarAlignmentDataLabelOption;
            GeneralPointDataLabelFrame frame = _getPointDataLabelFrame((IPointView)((_BarXyCartesianPointView)pointView), option);

            var shape = _getLabelShape(content, option);
            // One agent per label, built with this option's alignments, so each point reads its
            // own hAlign and vAlign.
            var agentManager=new AttachmentAgentManager(new AttachmentAgent[]{ new _BELROVANSwappedBarAlignmentPointAttachmentAgent((_BarXyCartesianPointView)pointView, option.hAlign, option.vAlign) });

            // The frame gets its content before it is bound to the agent manager.
            frame._setContent(shape);
            frame._bind(agentManager);
            return frame;
        }



        private GeneralPointDataLabelFrame _getPointDataLabelFrame(IPointView pointView, GrapeCity.DataVisualization.Options.IGCESSwappedBarAlignmentDataLabelOption option) {
            var frame = new GeneralPointDataLabelFrame(pointView, option.connectingLine);

            frame.rotate = option.angle;

            // The offset is applied only when it parses; otherwise the frame keeps its default
            // offsets.
            var offset = AnnotationLib._parseCoordinateValue(option.offset);

            if (offset != null){
            frame.xOffset = offset.x;
            frame.yOffset = offset.y;
            }

            return frame;
        }

        private GrapeCity.DataVisualization.Chart.ILabelShapePrototype _getLabelShape(IDataLabelContent content, GrapeCity.DataVisualization.Options.IGCESSwappedBarAlignmentDataLabelOption option) {
            // Bubble labels get a layouter that also picks the pointer side; every other shape
            // value falls back to a plain label.
            if (option.shape == GrapeCity.DataVisualization.Options.DataLabelShapeType.Bubble) {
                DataVisualization.Chart._BubbleLabel shape = new _BubbleLabel(content.text);
                shape.textStyle = option.textStyle;
                shape.backgroundStyle = option.style;
                shape.junctionLayouter = new GrapeCity.DataVisualization.Chart._BELROVANSwappedBarAlignmentBubbleJunctionLayouter(option, shape);
                return shape;
            }
            else {
                GrapeCity.DataVisualization.Chart._LabelShape shape = new DataVisualization.Chart._LabelShape(content.text);
                shape.junctionLayouter = new _BELROVANSwappedBarAlignmentJunctionLayouter(option, shape);
                shape.textStyle = option.textStyle;
                shape.backgroundStyle = option.style;
                return shape;
            }
        }

        /// <summary>
        /// Builds a new overlay view using active plot view. 
        /// </summary>
        /// <param name="plotView">Indicates the plot view that owns this overlay view.</param>
        /// <returns>A new overlay view or null</returns>
        public override IOverlayView _buildOverlayView(IPlotView plotView){
            return new _BelrovanSwappedBarAlignmentOverlayView(plotView, this);
        }
    }
}
