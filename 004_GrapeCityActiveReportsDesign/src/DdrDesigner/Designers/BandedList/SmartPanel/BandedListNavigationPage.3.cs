/*
 * Builds the smart-panel page that holds one navigation editor, a DocumentMapLabelAndBookmarkId
 * made from the page's service provider and report item. The editor fills the page, and a
 * StackLayoutManager is registered in ComponentsToDispose so it is disposed along with the page.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.DataBinding;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Feature.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
    internal sealed partial class BandedListNavigationPage : BandedListPageBase
    {
        public BandedListNavigationPage(BandedListDesigner designer) : base(designer, "Navigation_Panel")
        {
            InitializeComponent();
        }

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
        /// The context Guid that identifies this page to the smart-panel services.
        /// </summary>
        public override Guid UserContext => SmartPanelContexts.BandedListSPNavigationContext;
    }
}
