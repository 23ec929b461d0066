/*
 * Base for smart-panel pages that edit a single report control. It keeps the designer, and the
 * designed component cast to ARControl, for subclasses. It gives the component's site and a panel
 * name to the base page. By default it also attaches a vertical StackLayoutManager, which is
 * registered for disposal together with the page.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.SectionReportModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
    using DesignerActionPage = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.DesignerActionPage;
    internal class ReportControlPageBase : DesignerActionPage
    {
        private readonly ReportControlDesigner designer;
        private readonly ARControl _arControl;

        protected ReportControlPageBase(ReportControlDesigner aDesigner, string panelName)
            : this(aDesigner, true, panelName) { }

        protected ReportControlPageBase(ReportControlDesigner aDesigner, bool addLayoutManager, string panelName = "")
            : base(aDesigner.Component.Site, panelName)
        {
            designer = aDesigner;
            // An 'as' cast yields null when the component is not an ARControl, so ARControl can be
            // null in subclasses.
            _arControl = aDesigner.Component as ARControl;
            if (addLayoutManager)
                ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider) { Direction = StackLayoutDirection.Vertical });
        }

        protected ARControl ARControl => _arControl;

        protected SectionReportComponentDesigner Designer => designer;
    }
}
