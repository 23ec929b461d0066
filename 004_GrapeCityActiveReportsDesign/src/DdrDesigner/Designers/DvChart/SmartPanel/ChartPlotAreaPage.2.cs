/*
 * Builds the plot area page. Heading, border, background fill and padding editors are bound to the
 * designer's PlotArea and stacked in a single scrollable column.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartPlotAreaPage : ChartPageBase
	{
		#region Constructor

		public ChartPlotAreaPage(DvChartDesigner chart) : base(chart, false, "PlotArea_Panel")
		{
			InitializeComponent();
		}

		#endregion

		private void InitializeComponent()
		{
			_styleBorderEditor = new LineStyleEditor(ServiceProvider, ChartDesigner.PlotArea.Border,
				Design.Resources.DvChartSmartPanel.BorderGroupLabel);
			_styleFillEditor = new StyleBackgroundFillEditor(ServiceProvider, ChartDesigner.PlotArea.BackgroundColor,
				Chart, true, false);
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider)
			{
				Text = Design.Resources.DvChartSmartPanel.PlotAreaPageHeading
			};

			_paddingEditorLabel = new ControlGroupHeadingLabel(ServiceProvider)
			{
				Text = Design.Resources.DvChartSmartPanel.PaddingGroupLabel
			};
			_paddingEditor = new PaddingEditControl(ServiceProvider, ChartDesigner.PlotArea.Padding);

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(Stack(true,
					new Control[]
					{
						_headingLabel,
						_styleBorderEditor,
						_styleFillEditor,
						_paddingEditorLabel,
						_paddingEditor,
					}));
				AutoScroll = true;
			}
		}

		public override Guid UserContext => SmartPanelContexts.DvChartPlotAreaContext;
	}
}
