/*
 * Hosts one supplied editor control as a data source wizard page. The constructor rejects a null
 * control. It then clears the page and adds the control docked to fill it, with layout suspended.
 * The page is created for the "ConnectionProperties_Panel" key, and UserContext reports a fixed
 * smart-panel context id for the general connection-properties page.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal sealed class DataSourcePropertiesPage : DataSourcePageBase
    {
        private readonly Control _control;

        public DataSourcePropertiesPage(IServiceProvider serviceProvider, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, Control control) : base(serviceProvider, dataSource, "ConnectionProperties_Panel")
        {
            _control = control ?? throw new ArgumentNullException(nameof(control));
            InitializeComponents();
        }

        private void InitializeComponents()
        {
            // Clearing and re-adding inside one layout suspension means the page lays out once,
            // after the control is docked, rather than once per change.
            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();
                if (_control != null)
                {
                    _control.Dock = DockStyle.Fill;
                    Controls.Add(_control);
                }
            }
        }

        public override Guid UserContext => SmartPanelContexts.ReportDataSourceSPGeneralConnectionPropertiesContext;
    }
}
