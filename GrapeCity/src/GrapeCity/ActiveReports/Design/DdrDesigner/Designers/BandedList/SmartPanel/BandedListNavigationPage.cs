/*
 * Builds a smart-panel page that holds a single DocumentMapLabelAndBookmarkId editor for the
 * banded list's report item, docked to fill the page. Layout is suspended while the control
 * collection is replaced. Its user context is the same navigation context that BandActionPage
 * reports.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
    /// <summary>
    /// Provides a user interface for configuring navigation settings (BookmarkId and document map label) for a band list.
    /// </summary>
    sealed class BandedListNavigationPage : BandedListPageBase
    {
        private DocumentMapLabelAndBookmarkId _navigationEditor;

        public BandedListNavigationPage(BandedListDesigner designer)
            : base(designer, "Navigation_Panel")
        {
            InitializeComponent();
        }

        /// <summary>
        /// ReportItem is the CustomReportItem of the designer's banded list component, so the
        /// editor works on that item.
        /// </summary>
        private void InitializeComponent()
        {
            _navigationEditor = new DocumentMapLabelAndBookmarkId(ServiceProvider, ReportItem);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();

                _navigationEditor.Dock = DockStyle.Fill;

                Controls.Add(_navigationEditor);

                ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
            }
        }

        /// <summary>
        /// Returns the User Context.
        /// </summary>
        public override Guid UserContext
        {
            get
            {
                return SmartPanelContexts.BandedListSPNavigationContext;
            }
        }
    }
}
