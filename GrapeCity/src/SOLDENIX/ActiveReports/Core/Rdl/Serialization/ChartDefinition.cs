/*
 * A DataRegion holding a whole chart as read from RDL. It has title and no-data text, series data,
 * category and series hierarchies, areas, legends, palette settings and a page break. Every
 * collection and nested object starts non-null.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.Enterprise.Data.Expressions;
    using System.Collections;
    using System.Collections.ObjectModel;

    internal sealed class ChartDefinition : DataRegion
    {
        public ChartTitle2 Title = new ChartTitle2();
        public ChartTitle2 ChartNoDataMessage = new ChartTitle2();
        public ChartSeriesContainer ChartData = new ChartSeriesContainer();
        public ChartHierarchy ChartCategoryHierarchy = new ChartHierarchy();
        public ChartHierarchy ChartSeriesHierarchy = new ChartHierarchy();
        public Collection<ChartArea2> ChartAreas = new Collection<ChartArea2>();
        public Collection<ChartLegend2> Legends = new Collection<ChartLegend2>();
        /// <summary>
        /// Without an explicit palette, the chart uses the expression made from the string
        /// "Office".
        /// </summary>
        public ExpressionInfo Palette = ExpressionInfo.FromString("Office");
        public Collection<ExpressionInfo> CustomPaletteColors = new Collection<ExpressionInfo>();
        public PageBreak PageBreak = new PageBreak();
        /// <summary>
        /// Reading either scope property throws NotSupportedException, so any code that walks
        /// DataRegion scopes must not do so on this type.
        /// </summary>
        public override IEnumerable ChildScopes => throw new System.NotSupportedException();
        public override IEnumerable ReportItemsInScope => throw new System.NotSupportedException();
    }
}
