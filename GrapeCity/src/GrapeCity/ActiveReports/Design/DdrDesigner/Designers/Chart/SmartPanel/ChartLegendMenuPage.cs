/*
 * Shows the legend menu as a two-item list (General and Style), each with an icon, title and
 * subtitle. Selecting an item switches the owning wizard group to the step stored in that item's
 * value. The selection is cleared whenever the page's active state changes.
 */
using System.ComponentModel.Design;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    /// <summary>
    /// The page used to display menu page on Smart Panel for legend.
    /// </summary>
    internal class ChartLegendMenuPage : ChartPageBase
    {
        #region Private Member Variables
        private ListBoxEx pageList;
        #endregion

        #region Ctors
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="designer"></param>
        public ChartLegendMenuPage(ChartDesigner designer)
            : base(designer, "Menu_Panel")
        {
            InitializeComponent();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Creates the list box that serves as the Home Page's menu 
        /// and adds the page entries.
        /// </summary>
        private void InitializeComponent()
        {
            pageList = new ListBoxEx(ServiceProvider);
            pageList.Dock = System.Windows.Forms.DockStyle.Fill;
            pageList.TabStop = true;
            pageList.TabIndex = 0;
            pageList.Font = ControlRendering.Fonts.PageListItemTitle;
            pageList.SubtitleFont = ControlRendering.Fonts.PageListItemSubtitle;
            pageList.SelectedIndexChanged += OnPageListItemSelected;
            Controls.Add(pageList);
            string[] itemTitles = { ChartLegendSmartPanel.LegendGeneralTitle, ChartLegendSmartPanel.LegendStyleTitle };
            string[] itemSubTitles = { ChartLegendSmartPanel.LegendGeneralSubTitle, ChartLegendSmartPanel.LegendStyleSubTitle };
            Image[] imges = { ChartLegendSmartPanel.Legend_32, ChartLegendSmartPanel.Style_32 };

            pageList.BeginUpdate();

            for (int i = 0; i < itemTitles.Length; i++)
            {
                ListItemEx li = new ListItemEx(imges[i],
                                               itemTitles[i],
                                               itemSubTitles[i],
                                               i + 1);
                pageList.AddItem(li);
            }

            pageList.EndUpdate();
        }

        /// <summary>
        /// Handles the selection of a list item.
        /// Displays the corresponding listed page.
        /// </summary>
        private void OnPageListItemSelected(object sender, EventArgs e)
        {
            ListBoxEx listBox = sender as ListBoxEx;
            ListItemEx listItem = listBox.SelectedItem as ListItemEx;

            // Null when the selection is cleared by OnIsActiveChanged, in which case no step
            // change happens.
            if (listItem != null)
            {
                int index = (int)listItem.Value;

                Step.Group.CurrentStepIndex = index;
            }
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            // Clearing the selection lets the same item be chosen again and raise
            // SelectedIndexChanged when the menu is shown later.
            pageList.SelectedItem = null;
        }
        #endregion    // Private Methods

        #region Public Properties
        public override Guid UserContext => SmartPanelContexts.ChartSPLegendContext;
        #endregion    // Public Properties
    }
}
