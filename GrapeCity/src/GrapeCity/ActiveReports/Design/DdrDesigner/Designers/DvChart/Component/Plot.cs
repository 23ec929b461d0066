/*
 * Wraps a report-model plot for the chart designer, exposing its name, types, encodings and a
 * PlotConfig built once at construction; the plot chart type is passed on so PlotConfig can add a
 * default gauge pointer.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Component
{
	using ChartType = GrapeCity.ActiveReports.PageReportModel.ChartType;
	internal class Plot : IPlot
	{
		private readonly PageReportModel.DV.Plot _plot;

		public Plot(PageReportModel.DV.Plot plot, IExpressionEvaluatorService expressionEvaluator)
		{
			_plot = plot;
			Config = new PlotConfig(plot.Config, expressionEvaluator, plot.PlotChartType);
			// When the plot has no encoding values, stub encodings from
			// PlotEncodingStub.MakeStabEncodings stand in; otherwise the model's own encodings
			// object is returned.
			Encodings = plot.Encodings.Values.Count > 0 ? _plot.Encodings : PlotEncodingStub.MakeStabEncodings(_plot);
		}

		public PlotChartType PlotChartType => _plot.PlotChartType;

		public ChartType Type => _plot.Type;

		public string Name => _plot.Name;

		public PlotEncodings Encodings { get; }

		public IPlotConfig Config { get; }
	}
}
