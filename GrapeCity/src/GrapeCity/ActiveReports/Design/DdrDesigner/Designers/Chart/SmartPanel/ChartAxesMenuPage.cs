/*
 * Shows a two-entry list for the X and Y axes. Picking an entry moves the owning wizard group to
 * the step numbered by that entry, and each activation clears the selection.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal class ChartAxesMenuPage : ChartPageBase
	{
		private ListBoxEx pageList;

		public ChartAxesMenuPage(ChartDesigner designer)
			: base(designer, "Menu_Panel")
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// The title, subtitle and image arrays are read by the same index, so they must keep the
		/// same length and order. Each item's value is i + 1, giving 1 for the X axis and 2 for the
		/// Y axis.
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
				ChartAxesSmartPanel.AxesXAxisTitle,
				ChartAxesSmartPanel.AxesYAxisTitle,
			};
			var subtitles = new string[]
			{
				ChartAxesSmartPanel.AxesXAxisSubTitle,
				ChartAxesSmartPanel.AxesYAxisSubTitle,
			};

			var images = new System.Drawing.Image[]
			{
				ChartAxesGeneralSmartPanel.Axes_X_32,
				ChartAxesGeneralSmartPanel.Axes_Y_32,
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
			// A cleared selection also raises this handler with no item, and that case is ignored.
			var item = ((ListBoxEx)sender).SelectedItem as ListItemEx;
			if (item == null)
				return;
			var value = (int)item.Value;
			// Entries carry their position plus one, so the first axis entry selects step 1.
			this.Step.Group.CurrentStepIndex = value;
		}

		protected override void OnIsActiveChanged()
		{
			base.OnIsActiveChanged();
			// Resetting the selection lets the same axis be chosen again when the menu reappears.
			this.pageList.SelectedItem = null;
		}

		public override Guid UserContext => SmartPanelContexts.ChartSPAxesContext;
	}
}
