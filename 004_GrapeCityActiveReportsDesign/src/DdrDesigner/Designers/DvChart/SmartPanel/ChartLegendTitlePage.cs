/*
 * Builds the legend title page from a heading, an editor bound to the selected legend's Title
 * property, and a font editor for that legend's title style. The font editor shows its expressions
 * and font option as read-only and hides the font option.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartLegendTitlePage : ChartPageBase
	{
		private ChildPanelHeadingLabel _headingLabel;
		private TypedValueEditor _typedValueChartTitle;
		private StyleFontEditor _styleFontEditor;
		public ChartLegendTitlePage(DvChartDesigner chartDesigner)
			: base(chartDesigner, "Title_Panel")
		{
			InitializeComponent();
		}
		private void InitializeComponent()
		{
			LegendSeriesDesigner legendSeriesDesigner = ChartDesigner.SelectedItem as LegendSeriesDesigner;
			ComponentProperty property = ComponentProperty.Create(legendSeriesDesigner, "Title");
			_typedValueChartTitle = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SmartPanels.DvChart.TitleTextLabel, property);
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			_styleFontEditor = new StyleFontEditor(ServiceProvider, legendSeriesDesigner.TitleStyle, Chart, readonlyExpressions: true, readonlyFontOption: true, hideFontOption: true);
			using (new SuspendLayoutTransaction(this))
			{
				base.Controls.Clear();
				_headingLabel.Text = SmartPanels.DvChart.TitlePageHeading;
				base.Controls.Add(_headingLabel);
				base.Controls.Add(_typedValueChartTitle);
				base.Controls.Add(_styleFontEditor);
			}
		}
		public override Guid UserContext => SmartPanelContexts.DvChartLegendTitleContext;
	}
}
