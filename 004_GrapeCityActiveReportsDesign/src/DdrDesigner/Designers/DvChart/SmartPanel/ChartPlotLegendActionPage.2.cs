using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	/// <summary>
	/// Legend actions page in tabbed SmartPanel in DataVisualization Chart Designer.
	/// </summary>
	internal partial class ChartPlotLegendActionPage : ChartPageBase
	{
		#region Constructors
		/// <summary>
		/// Legend Action page in tabbed SmartPanel in DataVisualization Chart Designer.
		/// </summary>
		/// <param name="dvChartDesigner">The chart designer</param>
		public ChartPlotLegendActionPage(DvChartDesigner dvChartDesigner, LegendType type) : 
			base(dvChartDesigner, "PlotLegendAction_Panel")
		{
			// The type must be stored before InitializeComponent, which uses it to pick the series
			// action.
			_type = type;
			InitializeComponent();
		}
		#endregion

		/// <summary>
		/// Binds one editor to the action of the selected plot's color, shape or size series. Any
		/// other legend type throws NotImplementedException.
		/// </summary>
		private void InitializeComponent()
		{
			Plot plot = ChartDesigner.SelectedPlot.Component;
			Action action;
			switch (_type)
			{
				case LegendType.SeriesColor:
					action = plot.ColorSeries.Action;
					break;
				case LegendType.SeriesShape:
					action = plot.ShapeSeries.Action;
					break;
				case LegendType.SeriesSize:
					action = plot.SizeSeries.Action;
					break;
				default:
					throw new System.NotImplementedException();
			}
			var _actionEditor = new ActionEditor(ServiceProvider, new Tools.DesignAction(Chart, action), false);

			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();
				this.Controls.Add(_actionEditor);
			}
		}

		/// <summary>
		/// The context for the help topic of the panel.
		/// </summary>
		public override System.Guid UserContext => SmartPanelContexts.DvChartLegendSeriesActionContext;

	}
}
