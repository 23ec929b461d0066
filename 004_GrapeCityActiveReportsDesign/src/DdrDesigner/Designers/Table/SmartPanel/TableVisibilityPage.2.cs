/*
 * Builds the table smart panel's visibility page from one visibility editor that fills the page
 * and edits the table's Visibility through a wrapper that also holds the table.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.IconEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    internal partial class TableVisibilityPage : TablePageBase
    {
        public TableVisibilityPage(TableDesigner d) : base(d, "Visibility_Panel", false)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clearing first leaves the editor as the only child control, and layout stays suspended
        /// until the transaction is disposed.
        /// </summary>
        private void InitializeComponent()
        {
            _visibilityEditor =
                new VisibilityEditor(ServiceProvider,
                    new VisibilityWrapper(Table.Visibility, Table)) { Dock = DockStyle.Fill };
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(_visibilityEditor);
            }
        }

        public override Guid UserContext { get { return SmartPanelContexts.TableSPVisibilityContext; } }
    }
}
