/*
 * Builds a smart-panel page that edits the action of one legend series (color, shape or size) of
 * the chart's selected plot by wrapping it in an ActionEditor, which becomes the page's only child
 * control.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Diagnostics.CodeAnalysis;
using PM = GrapeCity.ActiveReports.PageReportModel;
using WF = System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartPlotLegendActionPage : ChartPageBase
	{
		LegendType _type;

		public ChartPlotLegendActionPage(DvChartDesigner chartDesigner, LegendType type)
			: base(chartDesigner, "PlotLegendAction_Panel")
		{
			_type = type;
			InitializeComponent();
		}

		/// <summary>
		/// Any legend type other than the three handled throws NotImplementedException, so no page
		/// is built for it.
		/// </summary>
		private void InitializeComponent()
		{
			var plot = ChartDesigner.SelectedPlot.Component;

			PM.Action action;
			switch (_type)
			{
				case LegendType.Color:
					action = plot.ColorSeries.Action;
					break;
				case LegendType.Shape:
					action = plot.ShapeSeries.Action;
					break;
				case LegendType.Size:
					action = plot.SizeSeries.Action;
					break;
				default: throw new NotImplementedException();
			}

			var actionEditor = new ActionEditor(ServiceProvider, new Tools.DesignAction(Chart, action), false);
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				WF.Control.ControlCollection controls = Controls;
				var editorControl = actionEditor;
				controls.Add(editorControl);
			}

		}

		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.DvChartLegendSeriesActionContext;
			}
		}
	}
}
