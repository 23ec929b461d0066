/*
 * Data label view for funnel bar points that adds nothing to the Cartesian label behaviour beyond
 * fixing the point-view type.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _FunnelBarDataLabelView: _CartesianPointDataLabelView<IFunnelCartesianPointView>
    {
        public _FunnelBarDataLabelView(IFunnelCartesianPointView pointView, IDataLabelContent content, IPlotConfigTextOption option): base(pointView, content, option)
        {

        }
    }
}
