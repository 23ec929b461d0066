/*
 * Wraps a list of legend options so that each option gets its own LegendDesigner component,
 * created through the chart's designer host. The parent report item and the chart are stored
 * before Initialize(value) runs, because CreateDesigner reads both. Removal is refused for every
 * component.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal sealed class LegendCollection : HostedDesignCollection<LegendOption, LegendDesigner>
    {
        private readonly ReportItem _parent;
        public LegendCollection(Collection<LegendOption> value, ReportItem parent, DvChartDesigner chart)
        {
            _parent = parent;
            _chart = chart;
            Initialize(value);
        }

        public override LegendDesigner CreateDesigner(LegendOption item)
        {
            // The name is the parent's site name plus "_Legend" plus the current Count. For
            // example, a parent sited as "Chart1" with no items yet yields "Chart1_Legend0".
            string componentName = ((Component)_parent).Site.Name + "_Legend" + Count.ToString();
            var designer = _chart.DesignerHost.CreateComponent(typeof(LegendDesigner), componentName) as LegendDesigner;
            designer.Initialize(item, _parent, _chart.Verbs);
            return designer;
        }
        /// <summary>
        /// Returns false whatever component is passed, so no legend can be removed through this
        /// collection.
        /// </summary>
        public override bool CanRemove(object component)
        {
            return false;
        }

    }
}
