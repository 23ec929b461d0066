/*
 * Shows a VisibilityEditor that fills a smart-panel page and is bound to a wrapper around the
 * table's Visibility and the table itself.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Exceptions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    internal class TableVisibilityPage : TablePageBase
    {
        private VisibilityEditor _visibilityEditor;
        public TableVisibilityPage(TableDesigner tableDesigner) : base(tableDesigner, "Visibility_Panel", false)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            _visibilityEditor = new VisibilityEditor(ServiceProvider,
                new VisibilityWrapper(((ReportItem)Table).Visibility, Table))
                {
                    Dock = DockStyle.Fill
                };
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(_visibilityEditor);
            }
        }

        public override Guid UserContext => SmartPanelContexts.TableSPVisibilityContext;
    }
}
