/*
 * Shows the chart data smart panel's menu page: a list of pages sized around an editor. Picking a
 * list entry moves the step group to the step index stored as that entry's value. The list
 * selection is cleared whenever the page's active state changes. One layout routine serves both
 * WinForms layout passes and GetDesiredSize queries. It sizes the editor first and gives the list
 * the remaining height.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal partial class ChartDataMenuPage : ChartPageBase, ILayoutElement
    {
        public ChartDataMenuPage(ChartDesigner designer)
            : base(designer, false, "Menu_Panel")
        {
            InitializeComponent();
            // The flag is set only after InitializeComponent, so layout passes raised while
            // controls are being created return the current size instead of touching pageList or
            // editor.
            _isInitialized = true;
        }

        private void OnPageListItemSelected(object sender, EventArgs e)
        {
            ListItemEx listItemEx = ((ListBoxEx)sender).SelectedItem as ListItemEx;
            if (listItemEx == null) return;
            // Each item's Value must be a boxed int; the unboxing cast throws for anything else.
            int tag = (int)listItemEx.Value;
            Step.Group.CurrentStepIndex = tag;
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            pageList.SelectedItem = null;
        }

        public override Guid UserContext { get { return SmartPanelContexts.ChartSPDataContext; } }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            DoLayout();
        }

        public Size GetDesiredSize(Size proposedSize)
        {
            return DoLayout();
        }

        private Size DoLayout()
        {
            if (!_isInitialized)
            {
                return Size;
            }
            Size size;
            using (new SuspendLayoutTransaction(this, true))
            {
                ListBoxEx listBoxEx = pageList;
                int height = Height;
                size = editor.GetDesiredSize(Size);
                // Example: a page height of 300, an editor wanting 120 and a spacing of 6 give the
                // list 300 - (120 + 6) = 174 pixels.
                listBoxEx.Height = height - (size.Height + pageList.ControlInfo.ControlSpacingInfo.BetweenStandardControls);
                // The reported size keeps the full page width and uses the list's bottom edge as
                // its height.
                size = new Size(Width, pageList.Bottom);
            }
            return size;
        }
    }
}
