/*
 * Builds the labels appearance page: editors for background color, style and font, border, and
 * connecting line, each bound to the selected plot's Labels. They are stacked in one control on a
 * page that scrolls when the content overflows.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartPlotLabelsAppearancePage : ChartPageBase
	{
		public ChartPlotLabelsAppearancePage(DvChartDesigner designer)
			: base(designer, false, "PlotLabelsAppearance_Panel")
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			var plot = ChartDesigner.SelectedPlot;

			_backgroundColor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.BackGroundColorLabel, plot.Labels, _backgroundColorPropName);
			_styleFontEditor = new StyleFontEditor(ServiceProvider, plot.Labels.Style, Chart, forBackgroundColor: true, forFont: true, forTextColor: true);
			_borderEditor = new Designers.DvChart.SmartPanel.LineStyleEditor(ServiceProvider, plot.Labels.Border, DvChartSmartPanel.BorderGroupLabel);
			_connectingLineEditor = new Designers.DvChart.SmartPanel.LineStyleEditor(ServiceProvider, plot.Labels.Line, DvChartSmartPanel.ConnectingLineGroupLabel);

			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				Controls.Add(Stack(true, _backgroundColor, _styleFontEditor, _borderEditor, _connectingLineEditor));
				AutoScroll = true;
			}
		}

		public override Guid UserContext => global::GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.DvChartPlotLabelsAppearanceContext;
	}
}
