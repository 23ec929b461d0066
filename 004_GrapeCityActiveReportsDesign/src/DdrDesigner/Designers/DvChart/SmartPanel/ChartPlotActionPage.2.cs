/*
 * Edits the action of the chart's selected plot. The constructor wraps the plot's Config.Action
 * and the chart in a DesignAction and hosts one ActionEditor as the page's only control.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;
using Plot = GrapeCity.ActiveReports.PageReportModel.DV.Plot;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartPlotActionPage : ChartPageBase
	{
		private ActionEditor _actionEditor;

		public ChartPlotActionPage(DvChartDesigner designer) : base(designer, "PlotAction_Panel")
		{
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			Plot plot = ChartDesigner.SelectedPlot.Component;
			this._actionEditor = new ActionEditor(ServiceProvider, new DesignAction(Chart, plot.Config.Action), false);
			using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(_actionEditor);
			}
		}

		public override Guid UserContext
		{
			get { return GrapeCity.ActiveReports.Design.Win.Internal.be.DvChartPlotActionContext; }
		}
	}
}
