/*
 * Smart-panel page for the chart area. It holds a heading, a border editor and a background fill
 * editor, and both editors work through the chart designer's StyleDesigner for this chart.
 */
#region using

using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

#endregion

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	/// <summary>
	/// Summary description for ChartAppearanceChartAreaPage.
	/// </summary>
	internal partial class ChartAppearanceChartAreaPage : ChartPageBase
	{
		#region ** constructors
		public ChartAppearanceChartAreaPage(ChartDesigner chartdesigner)
			: base(chartdesigner, "Area_Panel")
		{
			InitializeComponent();
		}
		#endregion

		#region ** Methods (private)

		/// <summary>
		/// Controls.Clear removes any existing children so the page holds only these three
		/// controls. Adding them inside the SuspendLayoutTransaction keeps layout suspended until
		/// all of them are in place.
		/// </summary>
		private void InitializeComponent()
		{
			_styleBorderEditor = new StyleBorderEditor(this.ServiceProvider, this.ChartDesigner.StyleDesigner, this.Chart);
			_styleFillEditor = new StyleBackgroundFillEditor(this.ServiceProvider, this.ChartDesigner.StyleDesigner, this.Chart);

			this._headingLabel = new ChildPanelHeadingLabel(this.ServiceProvider);
			using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();
				this._headingLabel.Text = Resources.ChartAppearanceSmartPanel.AppearanceChartAreaTitle;
				this.Controls.Add(this._headingLabel);
				this.Controls.Add(this._styleBorderEditor);
				this.Controls.Add(this._styleFillEditor);
			}
		}

		#endregion

		#region ** Infrastructure

		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.ChartAppearanceSPChartAreaContext;
			}
		}
		#endregion
	}
}
