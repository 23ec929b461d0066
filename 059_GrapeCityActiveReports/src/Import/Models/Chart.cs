/*
 * Import model of a chart data region, made of public fields for titles, data, category and series
 * hierarchies, areas, legends, palette and page break. Most fields start as new empty objects or
 * collections.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Import.Models
{
	[ToolboxItem(false)]
	public sealed class Chart : DataRegion
	{
		public Collection<Title> ChartTitles = new Collection<Title>();

		public Title Title = new Title();

		public Title ChartNoDataMessage = new Title();

		public ChartData ChartData = new ChartData();

		public ChartHierarchy ChartCategoryHierarchy = new ChartHierarchy();

		public ChartHierarchy ChartSeriesHierarchy = new ChartHierarchy();

		public Collection<ChartArea> ChartAreas = new Collection<ChartArea>();

		public Collection<ChartLegend> Legends = new Collection<ChartLegend>();

		/// <summary>
		/// Palette defaults to the Office expression, and CustomPaletteColors starts empty.
		/// </summary>
		public ExpressionInfo Palette = ExpressionInfo.FromString("Office");

		public Collection<ExpressionInfo> CustomPaletteColors = new Collection<ExpressionInfo>();

		public PageBreak PageBreak = new PageBreak();

		// A chart defines no nested scopes or report items.
		public override System.Collections.IEnumerable ChildScopes => new IScopeDefinition[0];

		/// <summary>
		/// Each access allocates a new empty array.
		/// </summary>
		public override System.Collections.IEnumerable ReportItemsInScope => new ReportItem[0];
	}
}
