/*
 * Read-only view of a chart data region for renderers. It ties together chart type and subtype,
 * palette, title, plot area, legend, one category axis and several value axes, and the series
 * definitions. It also exposes a grid of data points, the category and series member trees, and
 * flattened member arrays.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	public interface IChart : IDataRegion, IStaticItem
	{
		ChartType Type { get; }
		ChartSubtype Subtype { get; }
		IPalette Palette { get; }
		ITitle Title { get; }
		IPlotArea PlotArea { get; }
		ILegend Legend { get; }
		IAxis CategoryAxis { get; }
		IAxis[] ChartValueAxes { get; }
		IChartSeries[] ChartSeries { get; }
		IThreeDProperties ThreeDProperties { get; }
		int? PointWidth { get; }
		int DefinitionSeriesCount { get; }
		int CategoryGroupingsCount { get; }
		IItemCollection<IChartMember> CategoryMemberCollection { get; }
		int DataPointCategoryCount { get; }
		/// <summary>
		/// Points in this collection are addressed by series first, then category, as
		/// IChartDataPointCollection's indexer shows.
		/// </summary>
		IChartDataPointCollection DataPointCollection { get; }
		int DataPointSeriesCount { get; }
		IItemCollection<IChartMember> SeriesMemberCollection { get; }
		int SeriesCount { get; }
		int CategoriesCount { get; }
		IChartMember[] PlainCategoryMembers { get; }
		IChartMember[] PlainSeriesMembers { get; }
		IReferenceLine ReferenceLine { get; }
	}
}
