/*
 * Shows the chart appearance menu: a five-item list (title, palette, chart area, plot area, 3D
 * effect), each with an image, title and subtitle. Picking an item moves the step group to the
 * step stored in that item. Each activation change clears the selection.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal class ChartAppearanceMenuPage : ChartPageBase
	{
		private ListBoxEx pageList;

		public ChartAppearanceMenuPage(ChartDesigner designer)
			: base(designer, "Menu_Panel")
		{
			this.InitializeComponent();
		}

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
				ChartAppearanceSmartPanel.AppearanceTitleTitle,
				ChartAppearanceSmartPanel.AppearancePaletteTitle,
				ChartAppearanceSmartPanel.AppearanceChartAreaTitle,
				ChartAppearanceSmartPanel.AppearancePlotAreaTitle,
				ChartAppearanceSmartPanel.Appearance3DEffectTitle,
			};
			var subtitles = new string[]
			{
				ChartAppearanceSmartPanel.AppearanceTitleSubTitle,
				ChartAppearanceSmartPanel.AppearancePaletteSubTitle,
				ChartAppearanceSmartPanel.AppearanceChartAreaSubTitle,
				ChartAppearanceSmartPanel.AppearancePlotAreaSubTitle,
				ChartAppearanceSmartPanel.Appearance3DEffectSubTitle,
			};

			var images = new System.Drawing.Image[]
			{
				ChartAppearanceSmartPanel.Title_32,
				ChartAppearanceSmartPanel.Palette_32,
				ChartAppearanceSmartPanel.Chart_Area_32,
				ChartAppearanceSmartPanel.Plot_Area_32,
				ChartAppearanceSmartPanel._3D_Effect_32,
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
			var item = ((ListBoxEx)sender).SelectedItem as ListItemEx;
			if (item == null)
				return;
			var value = (int)item.Value;
			// Item values are i + 1, so the Title item selects step 1 and the 3D effect item
			// selects step 5.
			this.Step.Group.CurrentStepIndex = value;
		}

		protected override void OnIsActiveChanged()
		{
			base.OnIsActiveChanged();
			// With no selection left, the next pick always changes the selection and raises
			// SelectedIndexChanged, even when it is the item picked before.
			this.pageList.SelectedItem = null;
		}

		public override Guid UserContext => SmartPanelContexts.ChartSPAppearanceContext;
	}
}
