using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary> A class that implements <see cref="INativeDataLabelDefinition"/> interface. </summary>
	public class _NativeDataLabelDefinition :
		_BaseDataLabelDefinition<IPlotConfigTextOption>,
		INativeDataLabelDefinition
	{
		/// <summary> Initializes a new instance of the _NativeDataLabelDefinition class. </summary>
		/// <param name="plotDefinition">Plot definition.</param>
		/// <param name="option">Option.</param>
		public _NativeDataLabelDefinition(
			IPlotDefinition plotDefinition,
			IPlotConfigTextOption option)
			: base(plotDefinition, option, OverlayDisplay.Front)
		{
		}

		/// <summary> The marker used by deep clone. </summary>
        public override ICloneMaker<IDataLabelOption> dataLabelCloneMarker
		{
			get
			{
				// Always hands back the one shared static marker rather than creating a new one
				// per call.
				return _PlotConfigTextOptionCloneMarker._plotConfigTextOptionCloneMarker;
			}
        }

		/// <summary> Returns an instance which implements <see cref="IDataLabelView"/>. </summary>
		/// <param name="pointView">Data point view.</param>
		public override IDataLabelView _getDataLabelView(IPointView pointView)
		{
			// The as cast gives null when the point's text is not an IPlotConfigTextOption, and
			// that null goes straight into _createDataLabelView.
			return pointView._createDataLabelView(pointView.text as IPlotConfigTextOption);
		}

		/// <summary> Returns an instance implements <see cref="IOverlayView"/> interface. </summary>
		/// <param name="plotView">Plot view.</param>
		/// <returns>An instance implements <see cref="IOverlayView"/> interface.</returns>
		public override IOverlayView _buildOverlayView(IPlotView plotView)
		{
			// A new overlay view is built on every call, each one tied to this definition.
			return new _NativeDataLabelOverlayView(plotView, this);
		}
	}
}
