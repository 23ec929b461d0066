/*
 * Creates data series models and designers for one plot. New series get names that are unique
 * within this collection, starting from "Series" and adding a number.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal sealed class DataSeriesDesignersCollection : DesignCollection<DataSeries, DataSeriesDesigner>
	{
		private ReportItem _parent;
		private Plot _plot;
		private DvChartDesigner _chart;

		public DataSeriesDesignersCollection(Collection<DataSeries> a, ReportItem b, Plot c, DvChartDesigner d)
		{
			this._parent = b;
			this._plot = c;
			this._chart = d;
			this.Initialize((IList<DataSeries>)a);
		}

		protected override DataSeries CreateItem(System.Type a)
		{
			// The name comes from GetNewItemName. The value expression "Series{n}" uses the series
			// count of the chart's selected plot, while the last argument is this plot's current
			// series count.
			return PlotDesigner.CreateDefaultDataSeries(this._plot, this.GetNewItemName("Series"), ExpressionInfo.FromString($"Series{_chart.SelectedPlot.DataSeries.Count}"), this._plot.DataSeries.Count);
		}

		public override DataSeriesDesigner CreateDesigner(DataSeries j)
		{
			return new DataSeriesDesigner(j, this._parent, this._plot, this._chart.Verbs);
		}

		/// <summary>
		/// Returns the template itself when it is unused. Otherwise it appends " 1", " 2" and so on
		/// until a free name appears. Example: with "Series" and "Series 1" taken, it returns
		/// "Series 2".
		/// </summary>
		public string GetNewItemName(string templateName)
		{
			string name1 = templateName;
			if (!Enumerable.Any(this, ds => ds.Name == name1))
				return name1;
			int num = 0;
			string name2;
			do
			{
				name2 = string.Format("{0} {1}", (object)name1, (object)++num);
			}
			while (Enumerable.Any(this, ds => ds.Name == name2));
			return name2;
		}
	}
}
