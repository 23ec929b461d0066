/*
 * Defines the data labels for bar cartesian plots, which come from one overlay over the whole plot
 * instead of one view per point, and only when the plot is a stacked bar view.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public  class _BelrovanBarCartesianClusterDataLabelDefinition : _BaseDataLabelDefinition<GrapeCity.DataVisualization.Options.IGCESDataLabelOption>, IBelrovanDataLabelDefinition, IDataLabelDefinition, IOverlayDefinition, IQueryInterface
	{
		/// <summary>
		/// The option is passed to the base class, and the overlay is drawn in front.
		/// </summary>
		public _BelrovanBarCartesianClusterDataLabelDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IGCESDataLabelOption option) : base(plotDefinition, option, GrapeCity.DataVisualization.Options.OverlayDisplay.Front){}

		public override ICloneMaker<GrapeCity.DataVisualization.Options.IDataLabelOption> dataLabelCloneMarker 
		{
			get {
				return _BELROVANDataLabelOptionCloneMarker._belrovanDataLabelOptionCloneMarker;
			}
		}

		/// <summary>
		/// Returns null for every point, because all labels come from the overlay built in
		/// _buildOverlayView.
		/// </summary>
		public override IDataLabelView _getDataLabelView(IPointView pointView)
		{
			return null;
		}

		public override IOverlayView _buildOverlayView(IPlotView plotView)
		{
			// Each failed check returns null, meaning no overlay for this plot.
			if(!(plotView is ICartesianPlotView))
				return null;
			if(!(plotView is IBarCartesianPlotView))
				return null;
			var barPlotView = plotView as IBarCartesianPlotView;
			if(!barPlotView._isStack())
				return null;
			return new _BelrovanBarCartesianClusterDataLabelOverlayView(barPlotView, this);
		}
	}
}
