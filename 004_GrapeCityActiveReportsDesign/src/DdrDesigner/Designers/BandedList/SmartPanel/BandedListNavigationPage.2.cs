/*
 * Builds the navigation page of the banded list smart panel. The page holds a single editor
 * created from the page's service provider and report item, filling the page, and reports its own
 * smart panel context id.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.ReportItems;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
    internal sealed partial class BandedListNavigationPage : BandedListPageBase
    {
        public BandedListNavigationPage(BandedListDesigner designer)
            : base(designer, "Navigation_Panel")
        {
            InitializeComponent();
        }
        /// <summary>
        /// Clears any existing controls first so the editor is the only child; the
        /// StackLayoutManager goes into ComponentsToDispose so it is disposed together with the
        /// page.
        /// </summary>
        private void InitializeComponent()
        {
            _navigationEditor = new DocumentMapLabelAndBookmarkId(ServiceProvider, ReportItem);
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _navigationEditor.Dock = System.Windows.Forms.DockStyle.Fill;
                Controls.Add(_navigationEditor);
                ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
            }
        }

        public override Guid UserContext => SmartPanelContexts.BandedListSPNavigationContext;
    }
}
