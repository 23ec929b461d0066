/*
 * Shows a list of seven axis settings pages, each with an icon, title and subtitle, and picking
 * one moves the owning wizard group to that page's step.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using ResourcesSR = GrapeCity.ActiveReports.Design.Resources.SmartPanels.ChartAxes;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal class ChartAxisMenuPage : ChartAxisPageBase
	{
		private ListBoxEx pageList;

		public ChartAxisMenuPage(ChartDesigner chartDesigner, bool isCategoryAxis) : base(chartDesigner, isCategoryAxis, "Menu_Panel")
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			pageList = new ListBoxEx(ServiceProvider, null);
			pageList.Dock = DockStyle.Fill;
			pageList.TabStop = true;
			pageList.TabIndex = 0;

			pageList.Font = ControlRendering.Fonts.PageListItemTitle;
			pageList.SubtitleFont = ControlRendering.Fonts.PageListItemSubtitle;
			pageList.SelectedIndexChanged += OnPageListItemSelected;

			Controls.Add(pageList);

			var pageTitles = new[] {
				ResourcesSR.AxisTitleTitle,
				ResourcesSR.AxisLineStyleTitle,
				ResourcesSR.AxisLabelsTitle,
				ResourcesSR.AxisMajorGridlinesTitle,
				ResourcesSR.AxisMinorGridlinesTitle,
				ResourcesSR.AxisScaleTitle,
				ResourcesSR.AxisOtherTitle
				};

			var pageSubTitles = new[] {
				ResourcesSR.AxisTitleSubTitle,
				ResourcesSR.AxisLineStyleSubTitle,
				ResourcesSR.AxisLabelsSubTitle,
				ResourcesSR.AxisMajorGridlinesSubTitle,
				ResourcesSR.AxisMinorGridlinesSubTitle,
				ResourcesSR.AxisScaleSubTitle,
				ResourcesSR.AxisOtherSubTitle
				};

			var pageIcons = new System.Drawing.Image[] {
				ResourcesSR.Title_32,
				ResourcesSR.LineStyle_32,
				ResourcesSR.Labels_32,
				ResourcesSR.Major_Gridlines_32,
				ResourcesSR.Minor_Gridlines_32,
				ResourcesSR.Scale_32,
				ResourcesSR.Other_32
				};

			pageList.BeginUpdate();

			for (int i = 0; i < pageTitles.Length; i++)
			{
				var item = new ListItemEx(pageIcons[i], pageTitles[i], pageSubTitles[i], i + 1);
				pageList.AddItem(item);
			}

			pageList.EndUpdate();
		}

		private void OnPageListItemSelected(object sender, EventArgs e)
		{
			var selectedItem = ((ListBoxEx)sender).SelectedItem as ListItemEx;
			if (selectedItem != null)
			{
				// Item values are set to i + 1 when the list is built, so the first entry (Title,
				// i = 0) moves the group to step 1.
				int newIndex = (int)selectedItem.Value;
				Step.Group.CurrentStepIndex = newIndex;
			}
		}

		protected override void OnIsActiveChanged()
		{
			base.OnIsActiveChanged();
			// Clears the selection whenever the active state changes, so the menu shows no item
			// selected when it is shown again.
			pageList.SelectedItem = null;
		}

		public override Guid UserContext
		{
			get
			{
				if (IsXAxis)
				{
					return SmartPanelContexts.ChartAxesSPXAxisContext;
				}
				else
				{
					return SmartPanelContexts.ChartAxesSPYAxisContext;
				}
			}
		}

		protected override void OnSelectedAxisChanged()
		{
			// Method intentionally left empty.
		}
	}
}
