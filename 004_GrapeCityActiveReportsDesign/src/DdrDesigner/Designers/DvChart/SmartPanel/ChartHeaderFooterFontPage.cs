/*
 * Builds the Font page for the chart header or footer, chosen by the IsHeader flag. It holds a
 * single font editor bound to the style of that designer's Text, and the chart is passed in as the
 * report item. The same flag also decides whether UserContext returns the header or the footer
 * font context.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartHeaderFooterFontPage : ChartPageBase
	{
		public ChartHeaderFooterFontPage(DvChartDesigner designer, bool IsHeader) : base(designer, "Font_Panel")
		{
			_IsHeader = IsHeader;
			InitializeComponent();
		}

		void InitializeComponent()
		{
			var headerFooterDesigner = _IsHeader ? ChartDesigner.Header : ChartDesigner.Footer;

			_styleFontEditor = new StyleFontEditor(
							ServiceProvider,
							headerFooterDesigner.Text.Style,
							(ReportItem)this.Chart,
							true,
							true,
							false);

			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();
				_headingLabel.Text = DvChartSmartPanel.FontPageHeading;
				this.Controls.Add(_headingLabel);
				this.Controls.Add(_styleFontEditor);
			}
		}

		public override System.Guid UserContext
		{
			get
			{
				if (_IsHeader)
				{
					return Win.Internal.SmartPanelContexts.DvChartHeaderFontContext;
				}
				else
				{
					return Win.Internal.SmartPanelContexts.DvChartFooterFontContext;
				}
			}
		}
	}
}
