/*
 * Converts section-report chart controls into page-report chart regions and the data sets they
 * bind to. BuildCharts walks the charts and builds each region with either the newer chart
 * definition or the older RDL chart, as Config selects. It then asks ChartConverter2 for a data
 * set and adds one field per member referenced by the chart's series. Results accumulate in a
 * ConversionContext, which maps each control to its region and gathers data sets and embedded
 * images.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Imports.Rpx.Internal;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.SectionReportModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Imports.Rpx.Internal
{
	internal static class ChartConverter
	{
		/// <summary>
		/// Gathers field references from each series' X member and from every comma-separated Y
		/// member. Empty and parameter references are skipped, and duplicates are dropped while
		/// keeping first-seen order.
		/// </summary>
		private static IEnumerable<string> GetMembers(ChartControl chart)
		{
			List<string> members = new List<string>();
			List<string> memberExpressions = new List<string>();
			foreach (Chart.Series series in chart.Series)
			{
				if (series.ValueMemberX != null)
				{
					memberExpressions.AddRange(StyleExpressionHelper.ExtractFieldReferences(series.ValueMemberX));
				}
				if (series.ValueMembersY != null)
				{
					foreach (var expression in series.ValueMembersY.Split(new char[] { ',' }))
					{
						memberExpressions.AddRange(StyleExpressionHelper.ExtractFieldReferences(expression));
					}
				}
			}
			foreach (var expression in memberExpressions)
			{
				string toBeAdded = "";
				if (!String.IsNullOrEmpty(expression) && !StyleExpressionHelper.IsParameterReference(expression))
				{
					if (StyleExpressionHelper.IsXPathReference(expression))
					{
						// For an XPath reference the text after the first slash is kept, or the
						// text after the xpath: prefix when there is no slash. So xpath:Price
						// yields Price, and a/b yields b.
						toBeAdded = expression.Substring(expression.Contains('/') ? expression.IndexOf('/') + 1 : "xpath:".Length);
					}
					else
					{
						toBeAdded = expression;
					}
					if (!members.Any(m => m.Equals(toBeAdded)))
					{
						members.Add(toBeAdded);
					}
				}
			}
			return members;
		}

		internal static ConversionContext BuildCharts(IEnumerable<ChartControl> charts, Config config)
		{
			var result = new ConversionContext();

			foreach (ChartControl chart in charts)
			{
				// Embedded images from every chart collect in the one shared context list.
				DataRegion region = config.UseNewChart ? CreateChart(chart, result.EmbeddedImages, config) : CreateASChart(chart, result.EmbeddedImages, config);
				var converted = ChartConverter2.CreateChartDataSource(chart);
				// Without a data set the region gets no DataSetName and no fields, but it is still
				// mapped.
				if (converted != null)
				{
					result.DataSets.Add(converted);
					region.DataSetName = converted.DataSetModel.Name;
					foreach (string path in GetMembers(chart))
					{
						// Each member path is used as both of the field's first two arguments.
						converted.DataSetModel.Fields.Add(new Field(path, path, ExpressionInfo.EmptyString));
					}
				}

				// Dictionary.Add throws if the same chart control appears twice.
				result.ReportItemsByControl.Add(chart, region);
			}

			return result;
		}

		private static DataRegion CreateASChart(ChartControl chart, IList<EmbeddedImage> images, Config config)
		{
			var rdlChart = new PageReportModel.Chart();
			StyleExpressionHelper.ApplyControlToReportItem(chart, rdlChart, config.Width, config.ArrangeByWidth);
			ChartConverter2.PopulateChartData(rdlChart, chart, config.IsXmlDatasource);
			// Reads ChartAreas[0], so the chart needs at least one area. Only the first title is
			// converted.
			ChartConverter2.ConvertPlotArea(rdlChart.PlotArea, chart.ChartAreas[0].WallXY);
			ChartConverter2.ConvertLineBorder(rdlChart.PlotArea.SeriesLineStyle, chart.ChartAreas[0].SeriesLine);
			ChartConverter2.ConvertBackdrop(rdlChart.Style, chart.Backdrop, images);
			ChartConverter2.ConvertBorder(rdlChart.Style, chart.ChartBorder);
			ChartConverter2.ConvertChartTitle(rdlChart.Title, chart.Titles.Count > 0 ? chart.Titles[0] : null);
			ChartConverter2.Convert3D(rdlChart.ThreeDProperties, chart);
			return rdlChart;
		}

		private static DataRegion CreateChart(ChartControl chart, IList<EmbeddedImage> images, Config config)
		{
			var rdldefChart = new Core.ReportItems.Chart.Definition.Chart();
			var titles = chart.Titles.Cast<Chart.Title>().ToList();
			// The header takes the first top-docked title and the footer takes the last
			// bottom-docked one. When there is no match, null is passed.
			ChartConverter2.ConvertChartTitleToHeaderFooter(rdldefChart.Header, titles.FirstOrDefault(t => t.Docking == Chart.DockType.Top));
			ChartConverter2.ConvertChartTitleToHeaderFooter(rdldefChart.Footer, titles.LastOrDefault(t => t.Docking == Chart.DockType.Bottom));

			StyleExpressionHelper.ApplyControlToReportItem(chart, rdldefChart, config.Width, config.ArrangeByWidth);

			ChartConverter2.ConvertBackdrop(rdldefChart.Style, chart.Backdrop, images);
			// The images list is passed only for the chart's own backdrop, not for the plot
			// area's.
			ChartConverter2.ConvertBackdrop(rdldefChart.PlotArea.Style, chart.ChartAreas[0].WallXY.Backdrop, null);
			ChartConverter2.ConvertBorder(rdldefChart.Style, chart.ChartBorder);
			ChartConverter2.ConvertSeries(rdldefChart, chart, config);
			return rdldefChart;
		}

		/// <summary>
		/// Collects output across all charts in one BuildCharts call. The collections are created
		/// once, and the properties return those same instances.
		/// </summary>
		internal sealed class ConversionContext
		{
			private readonly List<DataSourceConverter.ImportResult> _dataInformation;
			private readonly Dictionary<ARControl, ReportItem> _map;
			private readonly List<EmbeddedImage> _images;

			internal List<DataSourceConverter.ImportResult> DataSets => _dataInformation;

			internal Dictionary<ARControl, ReportItem> ReportItemsByControl => _map;

			internal List<EmbeddedImage> EmbeddedImages => _images;

			internal ConversionContext()
			{
				_dataInformation = new List<DataSourceConverter.ImportResult>();
				_map = new Dictionary<ARControl, ReportItem>();
				_images = new List<EmbeddedImage>();
			}
		}

		public class Config
		{
			public ReportType Type;
			public Length Width;
			public bool UseNewChart;
			public bool IsXmlDatasource;
			/// <summary>
			/// True only when Type is Rdl.
			/// </summary>
			public bool ArrangeByWidth => Type == ReportType.Rdl;
		}
	}
}
