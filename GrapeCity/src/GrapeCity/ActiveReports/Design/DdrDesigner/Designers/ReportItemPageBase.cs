/*
 * Base property page for a report item's designer actions, holding the designer, its report item
 * and a property provider for that item. By default it stacks its children vertically and scrolls;
 * passing useManualLayout as false skips both.
 */
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
    internal class ReportItemPageBase : DesignerActionPage
    {
        protected ReportItemPageBase(ReportItemDesigner designer, string title)
            : this(designer, true, title)
        { }

        protected ReportItemPageBase(ReportItemDesigner designer, bool useManualLayout, string title)
            : base(designer.ReportItem.Site, title)
        {
            this.designer = designer;
            reportItem = designer.ReportItem;
            // These fields are set before the early return, so the accessors work with either
            // layout option.
            _properties = Services.UI.PropertyItemProvider.Create(reportItem);
            if (!useManualLayout)
                return;

            var layoutManager = new StackLayoutManager(this, this.ServiceProvider)
            {
                Direction = StackLayoutDirection.Vertical
            };
            // The layout manager is added to ComponentsToDispose along with the page's other
            // components.
            ComponentsToDispose.Add(layoutManager);

            AutoScroll = true;
        }

        protected PageReportModel.ReportItem ReportItem => reportItem;

        protected ReportItemDesigner Designer => designer;

        protected Services.UI.PropertyItemProvider Properties => _properties;

        private readonly ReportItemDesigner designer;
        private readonly PageReportModel.ReportItem reportItem;
        private readonly Services.UI.PropertyItemProvider _properties;
    }
}
