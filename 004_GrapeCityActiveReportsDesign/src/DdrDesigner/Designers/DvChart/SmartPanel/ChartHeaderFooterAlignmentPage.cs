/*
 * Builds the Alignment page for either the chart header or the footer, chosen by the IsHeader
 * flag. It holds horizontal and vertical alignment editors bound to HAlign and VAlign on that
 * designer's Text, plus a padding editor. UserContext returns the matching header or footer
 * context.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartHeaderFooterAlignmentPage : ChartPageBase
	{
		public ChartHeaderFooterAlignmentPage(DvChartDesigner designer, bool IsHeader) : base(designer, "Alignment_Panel")
		{
			_IsHeader = IsHeader;
			InitializeComponent();
		}

		void InitializeComponent()
		{
			var headerFooterDesigner = _IsHeader ? ChartDesigner.Header : ChartDesigner.Footer;
			var hAlignProperty = ComponentProperty.Create(headerFooterDesigner.Text, "HAlign");

			_typedValueTitleHAlignment = new TypedValueEditor(ServiceProvider,
				 LayoutStyle.LabelAbove,
				 DvChartSmartPanel.HorizontalAlignmentLabel,
				 hAlignProperty);
			var vAlignProperty = ComponentProperty.Create(headerFooterDesigner.Text, "VAlign");

			_typedValueTitleVAlignment = new TypedValueEditor(ServiceProvider,
				 LayoutStyle.LabelAbove,
				 DvChartSmartPanel.VerticalAlignmentLabel,
				 vAlignProperty);

			_paddingEditorLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = DvChartSmartPanel.PaddingGroupLabel };
			_paddingEditor = new PaddingEditControl(ServiceProvider, headerFooterDesigner.Padding);

			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();
				_headingLabel.Text = DvChartSmartPanel.AlignmentPageHeading;
				this.Controls.Add(_headingLabel);
				this.Controls.Add(_typedValueTitleHAlignment);
				this.Controls.Add(_typedValueTitleVAlignment);
				this.Controls.Add(_paddingEditorLabel);
				this.Controls.Add(_paddingEditor);
			}
		}

		public override System.Guid UserContext
		{
			get
			{
				if (_IsHeader)
				{
					return Win.Internal.SmartPanelContexts.DvChartHeaderAlignmentContext;
				}
				else
				{
					return Win.Internal.SmartPanelContexts.DvChartFooterAlignmentContext;
				}
			}
		}

	}
}
