using System.Collections;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition
{
    /// <summary>
    /// The chart data region of the chart definition model (declared nowhere in the tree): only what the AI report item
    /// factory (020's ComponentFactoryBase) calls, a named data region with no scopes of its own.
    /// </summary>
    public class Chart : DataRegion
    {
        public override IEnumerable ChildScopes => System.Linq.Enumerable.Empty<IScopeDefinition>();

        public override IEnumerable ReportItemsInScope => System.Linq.Enumerable.Empty<ReportItem>();
    }
}
