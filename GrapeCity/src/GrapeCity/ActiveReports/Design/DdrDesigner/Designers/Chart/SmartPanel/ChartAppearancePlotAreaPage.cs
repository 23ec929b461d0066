/*
 * Builds the plot area page of the chart appearance smart panel. It shows a heading, border and
 * fill editors bound to the plot area style, and a series line editor bound to the plot area's
 * series line style.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal class ChartAppearancePlotAreaPage : ChartPageBase
	{
		private StyleBorderEditor _styleBorderEditor;
		private StyleBorderEditor _styleSeriesLineEditor;
		private StyleBackgroundFillEditor _styleFillEditor;
		private ChildPanelHeadingLabel _headingLabel;

		public ChartAppearancePlotAreaPage(ChartDesigner designer)
			: base(designer, "PlotArea_Panel")
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// The border and fill editors share one StyleDesigner over the plot area style, so both
		/// edit the same style object. The series line editor gets its own designer, and every
		/// designer is sited on the chart.
		/// </summary>
		private void InitializeComponent()
		{
			var chartSD = new StyleDesigner(
				this.Chart.PlotArea.Style,
				this.Chart) { Site = this.Chart.Site };

			 this._styleBorderEditor = new StyleBorderEditor(this.ServiceProvider, chartSD, this.Chart);

			var seriesSD = new StyleDesigner(
				this.Chart.PlotArea.SeriesLineStyle,
				this.Chart) { Site = this.Chart.Site };
			this._styleSeriesLineEditor = new StyleBorderEditor(
				this.ServiceProvider, seriesSD, this.Chart, true, CommonSmartPanel.SeriesLine);
			
			this._styleFillEditor = new StyleBackgroundFillEditor(this.ServiceProvider, chartSD, this.Chart);
			this._headingLabel = new ChildPanelHeadingLabel(this.ServiceProvider);

			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();

				this._headingLabel.Text = ChartAppearanceSmartPanel.AppearancePlotAreaTitle;

				this.Controls.Add(this._headingLabel);
				this.Controls.Add(this._styleBorderEditor);
				this.Controls.Add(this._styleFillEditor);
				this.Controls.Add(this._styleSeriesLineEditor);
			}
		}

		public override Guid UserContext => SmartPanelContexts.ChartAppearanceSPPlotAreaContext;

		/// <summary>
		/// Visibility is refreshed on each activation because the chart subtype can change while
		/// the page is hidden.
		/// </summary>
		protected override void OnIsActiveChanged()
		{
			// The series line editor appears only for Stacked and PercentStacked subtypes.
			if (IsActive)
				this._styleSeriesLineEditor.Visible = this.Chart.Subtype == ChartSubtype.Stacked || this.Chart.Subtype == ChartSubtype.PercentStacked;
		}
	}
}
