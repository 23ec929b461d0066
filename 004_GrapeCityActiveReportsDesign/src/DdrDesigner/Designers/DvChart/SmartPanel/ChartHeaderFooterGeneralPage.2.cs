/*
 * Builds a smart-panel page that edits the Title and Height of either the chart's header or its
 * footer. The constructor flag picks which one, once. It is stored before InitializeComponent runs
 * because that method reads it to pick the designer, and UserContext reads it again to report the
 * matching context.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartHeaderFooterGeneralPage : ChartPageBase
	{
		public ChartHeaderFooterGeneralPage(DvChartDesigner chartDesigner, bool isHeader) : base(chartDesigner, "General_Panel")
		{
			this._IsHeader = isHeader;
			this.InitializeComponent();
		}
		private void InitializeComponent()
		{
			HeaderFooterDesigner headerFooterDesigner = this._IsHeader ? base.ChartDesigner.Header : base.ChartDesigner.Footer;
			ComponentProperty componentProperty = ComponentProperty.Create(headerFooterDesigner, "Title");
			this._typedValueChartTitle = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TitleTextLabel, componentProperty);
			ComponentProperty componentProperty2 = ComponentProperty.Create(headerFooterDesigner, "Height");
			this._typedValueHeight = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.HeightLabel, componentProperty2);
			this._headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			using (new SuspendLayoutTransaction(this))
			{
				base.Controls.Clear();
				this._headingLabel.Text = DvChartSmartPanel.GeneralPageHeading;
				base.Controls.Add(this._headingLabel);
				base.Controls.Add(this._typedValueChartTitle);
				base.Controls.Add(this._typedValueHeight);
			}
		}
		public override Guid UserContext
		{
			get
			{
				if (!this._IsHeader)
				{
					return SmartPanelContexts.DvChartFooterGeneralContext;
				}
				return SmartPanelContexts.DvChartHeaderGeneralContext;
			}
		}
	}
}
