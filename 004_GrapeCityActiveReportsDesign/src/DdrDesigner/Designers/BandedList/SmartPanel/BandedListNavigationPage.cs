/*
 * Builds the banded list smart panel's navigation page, which holds a single docked editor for the
 * report item's document map label and bookmark id.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
    internal sealed partial class BandedListNavigationPage : BandedListPageBase
    {
        private Services.UI.DesignerActionUI.Controls.DocumentMapLabelAndBookmarkId _navigationEditor;

        public BandedListNavigationPage(BandedListDesigner bandedListDesigner) : base(bandedListDesigner, "Navigation_Panel")
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clears the controls and adds the editor while layout is suspended, then registers the
        /// stack layout manager in ComponentsToDispose.
        /// </summary>
        private void InitializeComponent()
        {
            _navigationEditor = new Services.UI.DesignerActionUI.Controls.DocumentMapLabelAndBookmarkId(ServiceProvider, ReportItem);
            using var suspendLayoutTransaction = new SuspendLayoutTransaction(this);
            Controls.Clear();
            _navigationEditor.Dock = DockStyle.Fill;
            Controls.Add(_navigationEditor);
            ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
        }

        public override Guid UserContext => Win.Internal.SmartPanelContexts.BandedListSPNavigationContext;
    }
}
