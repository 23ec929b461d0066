/*
 * Builds the chart's Appearance smart panel page from a heading label, a border editor and a
 * background fill editor. Both editors receive the same StyleDesigner over Chart.Style, sited like
 * the chart, and the page reports the chart area context as its user context.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Properties;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.VsDesign.Plugin;
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.UI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	/// <summary>
	/// Represents Chart appearance panel page.
	/// </summary>
	internal partial class ChartAppearancePage : ChartPageBase
	{

		/// <summary>
		/// Initializes a new instance of the ChartAppearancePage class.
		/// </summary>
		/// <param name="designer">chart designer of the page.</param>
		public ChartAppearancePage(DvChartDesigner designer)
			: base(designer, "Appearance_Panel")
		{
			InitializeComponent();
		}

		/// <summary>
		/// Controls is cleared before anything is added, so a repeated call does not duplicate the
		/// heading or editors. They are then added inside the layout transaction in heading,
		/// border, fill order.
		/// </summary>
		private void InitializeComponent()
		{
			var specifier = new StyleDesigner(Chart.Style, Chart) { Site = Chart.Site };
			_styleBorderEditor = new StyleBorderEditor(ServiceProvider, specifier, Chart);
			_styleFillEditor = new StyleBackgroundFillEditor(ServiceProvider, specifier, Chart, true, false);
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				_headingLabel.Text = Resources.DvChartSmartPanel.AppearancePageHeading;
				Controls.Add(_headingLabel);
				Controls.Add(_styleBorderEditor);
				Controls.Add(_styleFillEditor);
			}
		}

		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.DvChartAreaContext;
			}
		}
	}
}
