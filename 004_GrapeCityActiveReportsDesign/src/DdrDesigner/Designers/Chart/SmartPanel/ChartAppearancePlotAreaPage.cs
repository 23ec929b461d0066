/*
 * Smart-panel page for the plot area. The border and fill editors share one StyleDesigner over
 * PlotArea.Style, while a separate border editor edits PlotArea.SeriesLineStyle. That series line
 * editor is shown only for Line and Scatter subtypes.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	/// <summary>
	/// Summary description for ChartAppearancePlotAreaPage.
	/// </summary>
	internal partial class ChartAppearancePlotAreaPage : ChartPageBase
	{
		#region ** constructors

		public ChartAppearancePlotAreaPage(ChartDesigner chartdesigner)
			: base(chartdesigner, "PlotArea_Panel")
		{
			InitializeComponent();
		}
		#endregion

		#region ** Methods (private)

		/// <summary>
		/// Each StyleDesigner is given the chart's Site so that it sits in the same design context
		/// as the chart it edits.
		/// </summary>
		private void InitializeComponent()
		{
			StyleDesigner temp = new StyleDesigner(this.Chart.PlotArea.Style, this.Chart) { Site = this.Chart.Site };
			StyleDesigner temp1 = new StyleDesigner(this.Chart.PlotArea.SeriesLineStyle, this.Chart) { Site = this.Chart.Site };
			_styleBorderEditor = new StyleBorderEditor(ServiceProvider, temp, this.Chart);

			_styleSeriesLineEditor = new StyleBorderEditor(ServiceProvider, temp1, this.Chart, true, Resources.CommonSmartPanel.SeriesLine);
			_styleFillEditor = new StyleBackgroundFillEditor(ServiceProvider, temp, this.Chart);

			this._headingLabel = new ChildPanelHeadingLabel(this.ServiceProvider);
			using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();
				this._headingLabel.Text = Resources.ChartAppearanceSmartPanel.AppearancePlotAreaTitle;
				this.Controls.Add(this._headingLabel);
				this.Controls.Add(this._styleBorderEditor);
				this.Controls.Add(this._styleFillEditor);
				this.Controls.Add(this._styleSeriesLineEditor);
			}
		}

		#endregion

		#region ** Infrastructure

		public override Guid UserContext
		{
			get
			{
				return Win.Internal.SmartPanelContexts.ChartAppearanceSPPlotAreaContext;
			}
		}
		#endregion

		/// <summary>
		/// Series line visibility is decided each time the page becomes active, so a subtype change
		/// made elsewhere is picked up on the next visit. When the page becomes inactive, nothing
		/// changes.
		/// </summary>
		protected override void OnIsActiveChanged()
		{
			if (this.IsActive)
			{
				this._styleSeriesLineEditor.Visible = Chart.Subtype == ChartSubtype.Line || Chart.Subtype == ChartSubtype.Scatter;
			}
		}
	}

}
