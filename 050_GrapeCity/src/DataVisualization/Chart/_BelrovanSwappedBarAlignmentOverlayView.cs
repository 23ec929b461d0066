namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents a gc element system overlay view of data label overlay generated from bar point for vertical axis mode cwb.  
    /// </summary>
    public class _BelrovanSwappedBarAlignmentOverlayView: _BaseDataLabelOverlayView<IPlotView, IDataLabelDefinition> {

        /// <summary>
        /// Creates a new _BelrovanSwappedBarAlignmentOverlayView.
        /// </summary>
        /// <param name="plotView">Indicates the plot view that owns this overlay view.</param>
        /// <param name="definition">Indicates the overlay definition that generates this overlay view.</param>
        public _BelrovanSwappedBarAlignmentOverlayView(IPlotView plotView, IDataLabelDefinition definition): base(plotView, definition){}
    }
}
