/*
 * Presents a report-model chart series through the IChartSeries interface. It maps the series
 * type, casts the subtype, and finds the value axis on the owning chart by name.
 */
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.PageReportModel;
using ChartType = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartType;
using ChartSubtype = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartSubtype;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class ChartSeriesAdapter : IChartSeries
	{
		private readonly IChart chart;
		private readonly ChartSeries series;
		private IAxis valueAxis;
		public ChartSeriesAdapter(IChart chart, ChartSeries chartSeries)
		{
			this.chart = chart;
			series = chartSeries;
		}

		public ChartType Type
		{
			get
			{
				// Line and ScatterChartMarkers series become Line or DotPlot depending on the plot
				// type; any plot type other than Line gives DotPlot. Every other type is converted
				// by its underlying numeric value.
				switch (series.Type)
				{
					case PageReportModel.ChartType.Line:
					case PageReportModel.ChartType.ScatterChartMarkers:
						switch (series.PlotType)
						{
							case ChartSeriesPlotType.Line:
								return ChartType.Line;
							case ChartSeriesPlotType.Dot:
							default:
								return ChartType.DotPlot;
						}
					default:
						return (ChartType)series.Type;
				}
			}
		}

		public ChartSubtype Subtype
		{
			get { return (ChartSubtype)series.Subtype; }
		}

		public IAxis ValueAxis
		{
			// A found axis is cached after the first lookup. When no axis name matches, null is
			// not cached, so the search runs again on every access.
			get { return valueAxis ?? (valueAxis = chart.ChartValueAxes.FirstOrDefault(IsValueAxis)); }
		}
		bool IsValueAxis(IAxis axis)
		{
			return axis.Name == series.ValueAxisName;
		}
	}
}
