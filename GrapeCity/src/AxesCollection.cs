/*
 * Keeps a chart plot area's axes paired with designer components. Each axis model gets an
 * AxisDesigner created through the chart's designer host. New axes come from the chart model and
 * are bound to its first plot. The constructor stores the parent and chart before calling
 * Initialize, because creating designers reads both.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using Axis = GrapeCity.ActiveReports.PageReportModel.DV.Axis;

namespace
    GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal sealed class AxesCollection : HostedDesignCollection<Axis, AxisDesigner>
    {
        private readonly ReportItem _parent;
        private DvChartDesigner _chart;

        public AxesCollection(Collection<Axis> axes, ReportItem parent, DvChartDesigner chartDesigner)
        {
            _chart = chartDesigner;
            _parent = parent;
            Initialize(axes);
        }

        /// <inheritdoc/>
        public override AxisDesigner CreateDesigner(Axis item)
        {
            // The name joins the parent site name and the collection's current Count; for a parent
            // "Chart1" with Count 2 this gives "Chart1_PlotArea_Axes2".
            var name = _parent.Site.Name + "_" + "PlotArea_Axes" + Count.ToString();
            var designer = _chart.DesignerHost.CreateComponent(typeof(AxisDesigner), name) as AxisDesigner;
            designer.Initialize(item, _parent, _chart.Verbs);
            return designer;
        }

        protected override Axis CreateItem(Type userType)
        {
            var chart = _parent as GrapeCity.ActiveReports.PageReportModel.DV.Chart;
            if (chart == null)
                return base.CreateItem(userType);

            var axis = chart.CreateAxis();

            // The axis is linked to a plot only when one exists and its name is non-empty;
            // otherwise the axis stays unlinked.
            var plotId = chart.Plots.FirstOrDefault()?.Name;
            if (!string.IsNullOrEmpty(plotId))
            {
                axis.Plots.Add(plotId);
            }

            return axis;
        }
    }
}
