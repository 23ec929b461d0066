/*
 * Builds data-engine region definitions for subreports and flattens tablix member trees to their
 * leaves. SubReports resolves the referenced report and builds it recursively in its own context.
 * It then registers the data sets the parent must supply for subreport parameters that use field
 * references.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.DataEngine.Expressions;
using Def = GrapeCity.Enterprise.Data.DataEngine.Definitions;

namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
    public static partial class ReportBuilder
    {
        /// <summary>
        /// Yields leaf members depth-first: a member with no children yields itself, and otherwise
        /// its children's leaves come back in order.
        /// </summary>
        private static IEnumerable<TablixMember> IndexMember(TablixMember member)
        {
            if (!member.TablixMembers.Any())
                yield return member;

            foreach (var leaf in member.TablixMembers.SelectMany(m => IndexMember(m)))
                yield return leaf;
        }

        /// <summary>
        /// This is an iterator method, so nothing below runs until the result is enumerated,
        /// including the depth check and the not-found throw.
        /// </summary>
        private static IEnumerable<Def.Region> SubReports(Context parent, Subreport subreport, bool topLevel)
        {
            var ctx = parent.MakeChildContext(subreport);
            ctx.SubreportsDeep = parent.SubreportsDeep + 1;
            // Depth counts nesting from the parent's value; the eleventh level throws.
            if (ctx.SubreportsDeep > 10) /* Prevent infinite recursion by cyclic subreport references. */
                throw DataBuilderException.CyclicSubreportReferences();
            var referenced = ctx.SubreportService?.ResolveSubreport(subreport, ctx.ResourceLocator);
            if (referenced == null)
                throw DataBuilderException.SubreportNotFound(subreport.ReportName);
            var locator = parent.ResourceLocator.Fork(subreport.ReportName);
            var styleSheetService = new StyleSheetService(referenced, locator, null, null);
            // The subreport gets a fresh context with a forked resource locator and its own style
            // sheet service. It shares the report store and subreport service, starts with no
            // current data set and carries the depth over.
            var context = new Context(referenced, locator, ctx.ReportStore, ctx.SubreportService, styleSheetService)
                {CurrentDataSet = null, SubreportsDeep = ctx.SubreportsDeep};
            context.ReportInternalName = context.ReportStore.RegisterReport(referenced, subreport.Name);
            var r = BuildReport(context, referenced, true);
            var parameters = new List<Def.Parameter>();
            parameters.AddRange(subreport.Parameters.Select(p => new Def.Parameter(p.Name, p.Value)));
            var sr = new Def.Subreport(subreport.Name, r, parameters, Fields(subreport, ctx));
            if (subreport.Parameters.Count > 0)
            {
                var isUsesRootOrNullScope = false;
                foreach (var param in subreport.Parameters.Where(p =>
                    p.Value != null && p.Value.HasFieldRefs()))
                {
                    var aggregates = AggregateHelper.GetAggregates(param.Value, true);
                    foreach (var aggregate in aggregates)
                    {
                        // An aggregate with a named scope requests that data set for the
                        // subreport; unscoped or nothing-scoped aggregates mark use of the root
                        // scope.
                        if (!aggregate.IsNothingScope && !string.IsNullOrEmpty(aggregate.ScopeName))
                        {
                            ctx.RequestDataSet(sr, aggregate.ScopeName, subreport);
                        }
                        else
                        {
                            isUsesRootOrNullScope = true;
                        }
                    }
                }

                // Root-scope use is requested, with a null scope name, only for a top-level
                // subreport whose context has exactly one data set.
                if (topLevel && isUsesRootOrNullScope & ctx.DataSetsCount == 1)
                    ctx.RequestDataSet(sr, null, subreport);
            }

            yield return sr;
        }
    }
}
