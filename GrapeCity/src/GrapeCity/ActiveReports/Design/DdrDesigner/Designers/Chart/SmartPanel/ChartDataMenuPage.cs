/*
 * Places a data set name editor at the top and, one standard gap below, a list of four titled
 * items with icons, each carrying a step number from 1 to 4. Selecting an item sets the owning
 * wizard group's current step index to that number, and reactivating the page clears the
 * selection. Each layout pass resizes the list's height and reports the list's bottom as the
 * desired height.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    /// <summary>
    /// Data menu listing Values, Category Groups, Series Groups and Filters. Choosing an item jumps
    /// the wizard to that step.
    /// </summary>
    internal class ChartDataMenuPage : ChartPageBase, ILayoutElement
    {
        private ListBoxEx pageList;
        private DataSetNameEditor editor;
        private bool _isInitialized;

        public ChartDataMenuPage(ChartDesigner designer): base(designer, false, nameof(ChartDataSmartPanel.Menu_Panel))
        {
            InitializeComponent();
            // The flag is set only after the controls exist, so a layout pass that runs during
            // construction returns the current size instead of reading the editor or list while
            // they are still null.
            _isInitialized = true;
        }

        private void InitializeComponent()
        {
            using (new SuspendLayoutTransaction(this))
            {
                var provider = Chart.Site!;

                editor = new DataSetNameEditor(provider, Chart)
                {
                    Top = 0,
                    Left = 0,
                    Width = ClientSize.Width,
                    Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
                    
                };
                Controls.Add(editor);

                pageList = new ListBoxEx(ServiceProvider, null);
                int gap = pageList.ControlInfo.ControlSpacingInfo.BetweenStandardControls;
                pageList.Left = 0;
                pageList.Top = editor.Bottom + gap;
                pageList.Width = ClientSize.Width;                
                pageList.Height = ClientSize.Height - pageList.Top;
                pageList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                pageList.TabStop = true;
                pageList.TabIndex = 0;

                pageList.Font = ControlRendering.Fonts.PageListItemTitle;
                pageList.SubtitleFont = ControlRendering.Fonts.PageListItemSubtitle;

                pageList.SelectedIndexChanged += OnPageListItemSelected;

                Controls.Add(pageList);

                string[] titles =
                {
                    ChartDataSmartPanel.ChartValuesLabelTitle,
                    ChartDataSmartPanel.ChartCategoryGroupsLabelTitle,
                    ChartDataSmartPanel.ChartSeriesGroupsLabelTitle,
                    ChartHomeSmartPanel.ChartFiltersLabelTitle
                };

                string[] subtitles =
                {
                    ChartDataSmartPanel.ChartValuesLabelSubtitle,
                    ChartDataSmartPanel.ChartCategoryGroupsLabelSubtitle,
                    ChartDataSmartPanel.ChartSeriesGroupsLabelSubTitle,
                    ChartHomeSmartPanel.ChartFiltersLabelSubTitle
                };

                Image[] images =
                {
                    ChartDataSmartPanel.Values_32,
                    ChartDataSmartPanel.CategoryGroups_32,
                    ChartDataSmartPanel.SeriesGroups_32,
                    CommonSmartPanel.Filters_32
                };

                pageList.BeginUpdate();

                for (int i = 0; i < titles.Length; i++)
                {
                    var item = new ListItemEx(images[i], titles[i], subtitles[i], i + 1);
                    pageList.AddItem(item);
                }

                pageList.EndUpdate();
            }
        }

        private void OnPageListItemSelected(object? sender, EventArgs e)
        {
            if (((ListBoxEx) sender!).SelectedItem is ListItemEx item)
            {
                // The item's value is the step index assigned when the list was filled.
                int pageIndex = (int) item.Value;
                // Example: choosing the second entry, which was given value 2, makes step 2 of the
                // group current.
                Step!.Group!.CurrentStepIndex = pageIndex;
            }
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            // Clears the selection so the same item can be chosen again after returning to the
            // menu.
            pageList.SelectedItem = null;
        }

        public override Guid UserContext => SmartPanelContexts.ChartSPDataContext;

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            DoLayout();
        }

        /// <summary>
        /// Laying out the child controls.
        /// </summary>
        public Size GetDesiredSize(Size proposedSize)
        {
            return DoLayout();
        }

        private Size DoLayout()
        {
            // Layout can run before the child controls exist, so the current size is returned
            // until then.
            if (!_isInitialized)
                return Size;

            Size desiredSize;

            using (new SuspendLayoutTransaction(this, true))
            {
                // The list takes all height left below the editor and one standard gap.
                pageList.Height = Height - (editor.GetDesiredSize(Size).Height + pageList.ControlInfo.ControlSpacingInfo.BetweenStandardControls);
                // The desired height is the list's bottom edge, so it follows the height just
                // assigned.
                desiredSize = new Size(Width, pageList.Bottom);
            }
            return desiredSize;
        }
    }
}
