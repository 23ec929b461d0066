/*
 * Builds the Appearance page for the chart header or footer, chosen by the IsHeader flag. It has a
 * border editor over that designer's Border and a background fill editor over its BackgroundColor,
 * which is given the chart as the report item. UserContext reports the header or footer appearance
 * context to match.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartHeaderFooterAppearancePage : ChartPageBase
	{
		public ChartHeaderFooterAppearancePage(DvChartDesigner designer, bool IsHeader) : base(designer, "Appearance_Panel")
		{
			_IsHeader = IsHeader;
			InitializeComponent();
		}

		void InitializeComponent()
		{
			var headerFooterDesigner = _IsHeader ? ChartDesigner.Header : ChartDesigner.Footer;

			_styleBorderEditor = new LineStyleEditor(
				ServiceProvider,
				headerFooterDesigner.Border,
				DvChartSmartPanel.BorderGroupLabel);

			_styleFillEditor = new StyleBackgroundFillEditor(
				ServiceProvider,
				headerFooterDesigner.BackgroundColor, (ReportItem)this.Chart, true, false);

			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();
				_headingLabel.Text = DvChartSmartPanel.AppearancePageHeading;
				this.Controls.Add(_headingLabel);
				this.Controls.Add(_styleBorderEditor);
				this.Controls.Add(_styleFillEditor);
			}
		}

		public override System.Guid UserContext
		{
			get
			{
				if (_IsHeader)
				{
					return Win.Internal.SmartPanelContexts.DvChartHeaderAppearanceContext;
				}
				else
				{
					return Win.Internal.SmartPanelContexts.DvChartFooterAppearanceContext;
				}
			}
		}
	}
}
