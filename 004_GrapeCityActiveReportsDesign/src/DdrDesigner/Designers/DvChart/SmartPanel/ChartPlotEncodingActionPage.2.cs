/*
 * Shows an action editor for the selected plot's color, shape or size encoding, chosen by the
 * legend type given to the constructor. Any other legend type makes construction throw
 * NotSupportedException.
 */
using System;

using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartPlotEncodingActionPage : ChartPageBase
	{
		private DV.LegendType _type;
		public ChartPlotEncodingActionPage(DvChartDesigner chartDesigner, DV.LegendType type) : base(chartDesigner, "PlotEncodingAction_Panel")
		{
			_type = type;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			var plot = ChartDesigner.SelectedPlot.Component;
			GrapeCity.ActiveReports.PageReportModel.Action adornmentAction;
			ActionEditor c;
			switch (_type) 
			{
				case DV.LegendType.Color:
					adornmentAction = plot.Encodings.Color.Action;
					break;
				case DV.LegendType.Shape:
					adornmentAction = plot.Encodings.Shape.Action;
					break;
				case DV.LegendType.Size:
					adornmentAction = plot.Encodings.Size.Action;
					break;
				default:
					throw new NotSupportedException();
			}
			c = new ActionEditor(ServiceProvider, new DesignAction(Chart, adornmentAction), false);
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(c);
			}
		}
		public override Guid UserContext
		{
			get { return GrapeCity.ActiveReports.Design.Win.Internal.be.DvChartPlotEncodingActionContext; }
		}
	}
}
