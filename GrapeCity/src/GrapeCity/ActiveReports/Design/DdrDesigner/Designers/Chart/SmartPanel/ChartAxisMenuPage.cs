/*
 * Lists the seven settings sections of one axis as a list. Choosing an entry moves the wizard
 * group to the step with that entry's number. Activation clears the selection, and the help
 * context reports the X or Y axis according to IsXAxis.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal class ChartAxisMenuPage : ChartAxisPageBase
	{
		private ListBoxEx pageList;

		public ChartAxisMenuPage(ChartDesigner designer, bool isXAxis)
			: base(designer, isXAxis, "Menu_Panel")
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Titles, subtitles and images are matched by index, so the three arrays must stay equally
		/// long. Values run from 1 to 7, with Title as 1 and Other as 7.
		/// </summary>
		private void InitializeComponent()
		{
			this.pageList = new ListBoxEx(this.ServiceProvider, null);
			this.pageList.Dock = DockStyle.Fill;
			this.pageList.TabStop = true;
			this.pageList.TabIndex = 0;
			this.pageList.Font = ControlRendering.Fonts.PageListItemTitle;
			this.pageList.SubtitleFont = ControlRendering.Fonts.PageListItemSubtitle;
			this.pageList.SelectedIndexChanged += this.OnPageListItemSelected;
			this.Controls.Add(this.pageList);
			var titles = new string[]
			{
				ChartAxesSmartPanel.AxisTitleTitle,
				ChartAxesSmartPanel.AxisLineStyleTitle,
				ChartAxesSmartPanel.AxisLabelsTitle,
				ChartAxesSmartPanel.AxisMajorGridlinesTitle,
				ChartAxesSmartPanel.AxisMinorGridlinesTitle,
				ChartAxesSmartPanel.AxisScaleTitle,
				ChartAxesSmartPanel.AxisOtherTitle,
			};
			var subtitles = new string[]
			{
				ChartAxesSmartPanel.AxisTitleSubTitle,
				ChartAxesSmartPanel.AxisLineStyleSubTitle,
				ChartAxesSmartPanel.AxisLabelsSubTitle,
				ChartAxesSmartPanel.AxisMajorGridlinesSubTitle,
				ChartAxesSmartPanel.AxisMinorGridlinesSubTitle,
				ChartAxesSmartPanel.AxisScaleSubTitle,
				ChartAxesSmartPanel.AxisOtherSubTitle,
			};

			var images = new System.Drawing.Image[]
			{
				ChartAxesSmartPanel.Title_32,
				ChartAxesSmartPanel.LineStyle_32,
				ChartAxesSmartPanel.Labels_32,
				ChartAxesSmartPanel.Major_Gridlines_32,
				ChartAxesSmartPanel.Minor_Gridlines_32,
				ChartAxesSmartPanel.Scale_32,
				ChartAxesSmartPanel.Other_32,
			};
			this.pageList.BeginUpdate();
			for (var i = 0; i < titles.Length; ++i)
			{
				var item = new ListItemEx(images[i], titles[i], subtitles[i], Convert.ToInt32(i + 1));
				this.pageList.AddItem(item);
			}
			this.pageList.EndUpdate();
		}

		private void OnPageListItemSelected(object sender, EventArgs e)
		{
			// A null selection, such as the one left by the reset on activation, changes no step.
			var item = ((ListBoxEx)sender).SelectedItem as ListItemEx;
			if (item == null)
				return;
			var value = (int)item.Value;
			// Entries are numbered from 1 in list order, so inserting an item here shifts every
			// later step index and must match the group's step order.
			this.Step.Group.CurrentStepIndex = value;
		}

		protected override void OnIsActiveChanged()
		{
			base.OnIsActiveChanged();
			// Resetting the selection lets the same entry be chosen again after navigating back.
			this.pageList.SelectedItem = null;
		}

		/// <summary>
		/// True gives the X axis context; false gives the Y axis context.
		/// </summary>
		public override Guid UserContext => this.IsXAxis ? SmartPanelContexts.ChartAxesSPXAxisContext : SmartPanelContexts.ChartAxesSPYAxisContext;

		/// <summary>
		/// Empty because the menu entries are the same for either axis; only the help context
		/// depends on IsXAxis.
		/// </summary>
		protected override void OnSelectedAxisChanged() { }
	}
}
