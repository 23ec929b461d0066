/*
 * Start page of the chart smart panel. A name editor sits at the top, with a list below it of six
 * navigation items whose titles, subtitles and images come from three parallel arrays of equal
 * length. Each item carries a step number from 1 to 6. Picking an item sets the step group's
 * current index to that number, and each activation change clears the selection so the same item
 * can be picked again. Layout stretches the list to fill the height left under the editor.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UndoEngine;
using GrapeCity.ActiveReports.Design.DdrDesigner.Utilities;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Win.Services;
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal class ChartHomePage : ChartPageBase, ILayoutElement
    {
        private ReportItemNameEditor nameEditor;
        private GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.ListBoxEx pageList;

        public ChartHomePage(ChartDesigner chartDesigner)
          : base(chartDesigner, false, "Home_Panel")
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            using (new SuspendLayoutTransaction(this))
            {
                nameEditor = new ReportItemNameEditor(ServiceProvider, this.Chart);
                nameEditor.Top = 0;
                nameEditor.Left = 0;
                nameEditor.Width = ClientSize.Width;
                nameEditor.Height = nameEditor.GetDesiredSize(ClientSize).Height;
                nameEditor.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                this.Controls.Add((Control)nameEditor);
                pageList = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.ListBoxEx(ServiceProvider);
                int controlSpacing = pageList.ControlInfo.ControlSpacingInfo.BetweenStandardControls;
                pageList.Left = 0;
                pageList.Top = nameEditor.Bottom + controlSpacing;
                pageList.Width = ClientSize.Width;
                pageList.Height = ClientSize.Height - pageList.Top;
                pageList.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom | AnchorStyles.Top;
                pageList.TabStop = true;
                pageList.TabIndex = 0;
                pageList.Font = ControlRendering.Fonts.PageListItemTitle;
                
                pageList.SubtitleFont = ControlRendering.Fonts.PageListItemSubtitle;             
                pageList.SelectedIndexChanged += new EventHandler(OnPageListItemSelected);
                Controls.Add(pageList);

                string[] pageTitles = new string[]
                {
          SmartPanels.ChartHome.ChartGalleryTitle,
          SmartPanels.ChartData.ChartDataTitle,
          SmartPanels.ChartAppearance.ChartAppearanceTitle,
          SmartPanels.ChartAxes.ChartAxesTitle,
          SmartPanels.ChartLegend.ChartLegendTitle,
          SmartPanels.ChartData.ChartSmartPanelDataOutputTitle
                };

                string[] pageSubtitles = new string[]
                {
                    SmartPanels.ChartHome.ChartGalleryLabelSubtitle,
                    SmartPanels.ChartData.ChartDataSubtitle,
                    SmartPanels.ChartAppearance.ChartAppearanceSubTitle,
                    SmartPanels.ChartAxes.ChartAxesSubTitle,
                    SmartPanels.ChartLegend.ChartLegnedSubTitle,
                    SmartPanels.ChartData.ChartSmartPanelDataOutputSubtitle
                };

                Image[] pageImages = new Image[]
                {
                    SmartPanels.ChartHome.Chart_Gallery_32,
                    SmartPanels.Common.Data_32,
                    SmartPanels.Common.Appearance_32,
                    SmartPanels.ChartHome.Axes_32,
                    SmartPanels.ChartHome.Legend_32,
                    SmartPanels.Common.Data_Output_32
                };

                pageList.BeginUpdate();
                for (int i = 0; i < pageTitles.Length; ++i)
                {

                    GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.ListItemEx item = new ReportViewerWinForms.UI.Controls.ListItemEx(pageImages[i], pageTitles[i], pageSubtitles[i], i + 1);
                    pageList.AddItem(item);
                }
                pageList.EndUpdate();
            }
        }

        /// <summary>
        /// Items carry i + 1, so the first (gallery) item maps to step 1. A null selection, such as
        /// after the clear in OnIsActiveChanged, is ignored.
        /// </summary>
        private void OnPageListItemSelected(object sender, EventArgs e)
        {
            if (!(((ListBoxEx)sender).SelectedItem is ListItemEx selectedItem))
            {
                return;
            }
            int num = (int)selectedItem.Value;
            Step.Group.CurrentStepIndex = num;

        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            pageList.SelectedItem = (object)null;
        }

        public override Guid UserContext => SmartPanelContexts.ChartSPHomeContext;

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (pageList == null)
                return;
            DoLayout();
        }

        public Size GetDesiredSize(Size availableSize)
        {
            return DoLayout();
        }

        private Size DoLayout()
        {
            Size size;
            using (new SuspendLayoutTransaction(this, true))
            {
                // List height is the page height minus the editor's desired height and one
                // standard spacing; the returned size is the page width by the list's bottom edge.
                pageList.Height = Height - (nameEditor.GetDesiredSize(Size).Height + pageList.ControlInfo.ControlSpacingInfo.BetweenStandardControls);
                size = new Size(Width, pageList.Bottom);
            }
            return size;
        }
    }
}
