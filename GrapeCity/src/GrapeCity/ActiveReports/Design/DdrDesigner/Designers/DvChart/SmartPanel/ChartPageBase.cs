using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    /// <summary>
    /// Base class for the designer action pages in the smart panel
    /// </summary>
    internal class ChartPageBase : DesignerActionPage
    {
        private readonly DvChartDesigner _chartDesigner;
        private readonly PageReportModel.DV.Chart _chart;

        /// <param name="designer"> A designer </param>
        /// <param name="autoRelayoutPages">Set to <c>true</c> for a new StackLayoutManager created for this panel</param>
        /// <param name="title">A title of the panel</param>
        public ChartPageBase(DvChartDesigner designer, bool autoRelayoutPages, string title)
            : base(designer.ReportItem.Site, title)
        {
            // The designer and its report item are captured once, and derived pages read them
            // through the protected properties below.
            this._chartDesigner = designer;

            this._chart = designer.ReportItem;

            // Pages that arrange their own controls pass false here, so no stack layout manager is
            // attached to them.
            if (autoRelayoutPages)
            {
                var layout = new StackLayoutManager(this, ServiceProvider)
                {
                    Direction = StackLayoutDirection.Vertical,
                };

                // The layout manager is queued for disposal with the page, so it lives exactly as
                // long as the page does.
                this.ComponentsToDispose.Add(layout);
            }
        }

        /// <param name="designer"> A designer </param>
        /// <param name="title">A title of the panel</param>
        public ChartPageBase(DvChartDesigner designer, string title)
            : this(designer, true, title)
        {
        }

        protected PageReportModel.DV.Chart Chart
        {
            get { return this._chart; }
        }

        protected DvChartDesigner ChartDesigner
        {
            get { return this._chartDesigner; }
        }
    }
}
