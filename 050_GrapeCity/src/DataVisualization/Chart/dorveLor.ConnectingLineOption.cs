/*
 * Builds a new ECharts smart data label connecting-line option from an existing one by copying its
 * option value, stroke settings and both lengths field by field.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _EChartsConnectingLineOptionCloneMarker : ICloneMaker<GrapeCity.DataVisualization.Options.IBelrovanRadialPlotSmartDataLabelConnectingLineOption>
    {
        /// <summary>
        /// Shared stateless instance, which the data label clone maker also calls instead of making
        /// its own.
        /// </summary>
        public static readonly _EChartsConnectingLineOptionCloneMarker _defaultCloneMarker = new _EChartsConnectingLineOptionCloneMarker();

        public GrapeCity.DataVisualization.Options.IBelrovanRadialPlotSmartDataLabelConnectingLineOption _cloneOf(GrapeCity.DataVisualization.Options.IBelrovanRadialPlotSmartDataLabelConnectingLineOption other)
		{
			var r = new GrapeCity.DataVisualization.Options._EChartsSmartDataLabelConnectingLineOption();
			r._setOption(other.option());
			r.strokeOpacity = other.strokeOpacity;
			// The stroke colour goes through the shared colour clone maker rather than being
			// assigned, and a null stroke stays null.
			r.stroke = other.stroke == null ? null : _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(other.stroke);
			r.strokeWidth = other.strokeWidth;
			r.strokeDasharray = other.strokeDasharray;
			r.length = other.length;
			r.length2 = other.length2;
			return r;
		}
    }
}
