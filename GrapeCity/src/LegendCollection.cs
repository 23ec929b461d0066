/*
 * Wraps a plot area's legends so each one gets a LegendDesigner component from the chart's
 * designer host. Each component is named after the parent site and the current count, so the first
 * legend of "Chart1" is "Chart1_Legend0". Every removal request is refused, so legends can be
 * edited but this collection never drops one.
 */
using System.ComponentModel.Design;
using Legend = GrapeCity.ActiveReports.PageReportModel.DV.LegendOption;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Rendering.Components.DV;

namespace
    GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal sealed class LegendCollection : HostedDesignCollection<Legend, LegendDesigner>
    {
        private readonly ReportItem _parent;
        private DvChartDesigner _chart;

        public LegendCollection(Collection<Legend> legends, ReportItem parent, DvChartDesigner chartDesigner)
        {
            _parent = parent;
            _chart = chartDesigner;
            Initialize(legends);
        }

        /// <inheritdoc/>
        public override LegendDesigner CreateDesigner(Legend item)
        {
            var name = _parent.Site.Name + "_" + "Legend" + Count.ToString();
            var designer = _chart.DesignerHost.CreateComponent(typeof(LegendDesigner), name) as LegendDesigner;
            designer.Initialize(item, _parent, _chart.Verbs);
            return designer;
        }

        public override bool CanRemove(object value)
        {
            return false;
        }
    }
}
