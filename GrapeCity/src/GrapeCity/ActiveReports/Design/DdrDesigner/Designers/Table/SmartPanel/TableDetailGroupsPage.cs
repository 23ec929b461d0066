/*
 * Hosts the table designer's detail-group pages as one smart panel page. The constructor builds a
 * child smart panel that fills this control, and the page reports the user context of whichever
 * step that child panel is showing.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    internal class TableDetailGroupsPage : TableGroupsPageBase
    {
        private SmartPanelControl _childPanel;

        public TableDetailGroupsPage(TableDesigner tableDesigner) :
            base(tableDesigner, true)
        {
            InitializeComponents();
        }

        private void InitializeComponents()
        {
            _childPanel = new SmartPanelControl(ServiceProvider);
            // Layout is suspended while the old controls are cleared and the child panel is set up
            // and added, so the page is laid out once at the end.
            using (new SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();
                _childPanel.WizardGroup = TableSmartPanelBuilder.BuildDetailGroupChildSmartPanel(TableDesigner, this);
                _childPanel.Dock = DockStyle.Fill;
                _childPanel.Style = SmartPanelStyle.DocumentView;
                this.Controls.Add(_childPanel);
            }
        }

        /// <summary>
        /// Reads the child panel's current step each time, so the value changes as the user moves
        /// between steps.
        /// </summary>
        public override Guid UserContext => _childPanel.WizardGroup.CurrentStep.Page.UserContext;
    }
}
