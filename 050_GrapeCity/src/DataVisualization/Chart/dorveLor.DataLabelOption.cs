/*
 * Clones a data label option into a new ECharts smart data label option. The option value is set
 * first, then the shared data label clone maker copies the common fields, and last the smart-label
 * fields follow, with shape and connecting line handed to their own clone makers.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _EChartsDataLabelOptionCloneMarker : ICloneMaker<GrapeCity.DataVisualization.Options.IDataLabelOption>
    {
        public static readonly _EChartsDataLabelOptionCloneMarker _defaultCloneMarker = new _EChartsDataLabelOptionCloneMarker();

        public GrapeCity.DataVisualization.Options.IDataLabelOption _cloneOf(GrapeCity.DataVisualization.Options.IDataLabelOption other)
		{
			var r = new GrapeCity.DataVisualization.Options._EChartsSmartDataLabelOption();
			r._setOption(other.option());
			// This cast requires other to implement IBelrovanRadialPlotSmartDataLabelOption,
			// otherwise it throws InvalidCastException.
			this._copy((GrapeCity.DataVisualization.Options.IBelrovanRadialPlotSmartDataLabelOption)other, r);
			return r;
		}

		private void _copy(GrapeCity.DataVisualization.Options.IBelrovanRadialPlotSmartDataLabelOption a, GrapeCity.DataVisualization.Options.IBelrovanRadialPlotSmartDataLabelOption b)
		{
			_DataLabelOptionCloneMaker._dataLabelOptionCloneMaker._copy(a, b);
			b.hideOverlap = a.hideOverlap;
			b.shape = a.shape == null ? null : _EChartsLabelShapeOptionCloneMarker._defaultCloneMarker._cloneOf(a.shape);
			b.connectingLine = a.connectingLine == null ? null : _EChartsConnectingLineOptionCloneMarker._defaultCloneMarker._cloneOf(a.connectingLine);
		}
    }
}
