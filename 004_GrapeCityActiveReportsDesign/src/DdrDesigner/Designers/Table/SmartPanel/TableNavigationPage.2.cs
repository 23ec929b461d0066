/*
 * Builds a table designer's smart-panel navigation page whose only child is a document-map label
 * and bookmark id editor filling the page.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    internal class TableNavigationPage : TablePageBase
    {
        public TableNavigationPage(TableDesigner designer)
            : base(designer, "Navigation_Panel", true)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Layout is suspended while the controls are replaced, so the page lays out once after the
        /// editor and stack layout manager are added.
        /// </summary>
        private void InitializeComponent()
        {
            _navigationEditor = new DocumentMapLabelAndBookmarkId(ServiceProvider, Table);
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _navigationEditor.Dock = System.Windows.Forms.DockStyle.Fill;
                Controls.Add(_navigationEditor);
                ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
            }
        }

        public override Guid UserContext => SmartPanelContexts.TableSPNavigationContext;
    }
}
