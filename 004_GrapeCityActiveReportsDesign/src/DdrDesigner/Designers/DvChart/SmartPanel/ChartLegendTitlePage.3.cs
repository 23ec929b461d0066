/*
 * Builds the legend title page under a heading. It holds a text editor bound to the selected
 * legend's Title property and a font editor for its TitleStyle, laid out by the base class's
 * vertical stack.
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
	internal partial class ChartLegendTitlePage : ChartPageBase
	{
		public ChartLegendTitlePage(DvChartDesigner chartDesigner) : base(chartDesigner, "Title_Panel")
		{
			this.InitializeComponent();
		}
		private void InitializeComponent()
		{
			LegendDesigner legendDesigner = base.ChartDesigner.SelectedItem as LegendDesigner;
			ComponentProperty componentProperty = ComponentProperty.Create(legendDesigner, "Title");
			this._typedValueChartTitle = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TitleTextLabel, componentProperty);
			this._headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			this._styleFontEditor = new StyleFontEditor(ServiceProvider, legendDesigner.TitleStyle, this.Chart, true, true, true);
			using (new SuspendLayoutTransaction(this))
			{
				base.Controls.Clear();
				this._headingLabel.Text = DvChartSmartPanel.TitlePageHeading;
				base.Controls.Add(this._headingLabel);
				base.Controls.Add(this._typedValueChartTitle);
				base.Controls.Add(this._styleFontEditor);
			}
		}
		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.DvChartLegendTitleContext;
			}
		}
	}
}
