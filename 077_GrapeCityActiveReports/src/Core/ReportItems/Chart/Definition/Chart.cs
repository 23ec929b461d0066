using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition
{
    /// <summary>
    /// The chart data region of the chart definition model (declared nowhere in the tree): a named data region with
    /// no scopes of its own, its header and footer, plot area and plots (what the AI report item factory, 020's
    /// chart builders and the RPX importer's chart converter call).
    /// </summary>
    public class Chart : DataRegion
    {
        public override IEnumerable ChildScopes => System.Linq.Enumerable.Empty<IScopeDefinition>();

        public override IEnumerable ReportItemsInScope => System.Linq.Enumerable.Empty<ReportItem>();

        public HeaderFooter Header { get; set; } = new HeaderFooter();

        public HeaderFooter Footer { get; set; } = new HeaderFooter();

        public PlotArea PlotArea { get; set; } = new PlotArea();

        public List<Plot> Plots { get; set; } = new List<Plot>();

        /// <summary>The plots' colours (the data binding wizard's colour step sets Custom and the colours); saved as the DV chart's.</summary>
        public ChartPalette Palette { get; set; } = ChartPalette.Office;

        public GrapeCity.Enterprise.Data.Expressions.ExpressionInfoCollection CustomPalette { get; set; } = new GrapeCity.Enterprise.Data.Expressions.ExpressionInfoCollection();
    }
}
