/*
 * Builds the General page for the chart header or footer, chosen by the IsHeader flag. It places
 * editors for that designer's Title and Height properties under a heading. UserContext returns the
 * header or footer general context to match.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using System;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartHeaderFooterGeneralPage : ChartPageBase
	{
		public ChartHeaderFooterGeneralPage(DvChartDesigner designer, bool IsHeader) : base(designer, "General_Panel")
		{
			_IsHeader = IsHeader;
			InitializeComponent();
		}

		void InitializeComponent()
		{
			var headerFooterDesigner = _IsHeader ? ChartDesigner.Header : ChartDesigner.Footer;
			var componentProperty = ComponentProperty.Create(headerFooterDesigner, "Title");
			var HeightProperty = ComponentProperty.Create(headerFooterDesigner, "Height");

			_typedValueChartTitle = new TypedValueEditor(
				ServiceProvider,
				LayoutStyle.LabelAbove,
				DvChartSmartPanel.TitleTextLabel,
				componentProperty);
			_typedValueHeight = new TypedValueEditor(
				ServiceProvider,
				LayoutStyle.LabelAbove,
				DvChartSmartPanel.HeightLabel,
				HeightProperty);

			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();
				_headingLabel.Text = DvChartSmartPanel.GeneralPageHeading;
				this.Controls.Add(_headingLabel);
				this.Controls.Add(_typedValueChartTitle);
				this.Controls.Add(_typedValueHeight);
			}
		}

		public override Guid UserContext
		{
			get
			{
				if (_IsHeader)
				{
					return Win.Internal.SmartPanelContexts.DvChartHeaderGeneralContext;
				}
				else
				{
					return Win.Internal.SmartPanelContexts.DvChartFooterGeneralContext;
				}
			}
		}
	}
}
