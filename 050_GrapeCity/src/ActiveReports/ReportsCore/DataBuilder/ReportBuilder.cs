/*
 * Converts a page report model into a data-engine Report definition. BuildReport walks each
 * section's page header, footer and body, turns region-like items (data regions, maps, subreports,
 * custom items) into Region trees, and wraps any item that needs its own dataset in a DataSet
 * region. It then places top-level regions under the datasets named in ctx.DataSetRefs, keeps
 * unplaced regions at report level, and adds an empty DataSet for other report datasets. The
 * shared Context carries the current section, the current dataset, part contexts and the
 * ReportStore flag for report-item references. Build must run first, because it stores the
 * registered report name that BuildReport reads.
 */
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using Content = GrapeCity.Enterprise.Data.DataEngine.Definitions.Content;
using DataSet = GrapeCity.Enterprise.Data.DataEngine.Definitions.DataSet;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using Parameter = GrapeCity.Enterprise.Data.DataEngine.Definitions.Parameter;
using Region = GrapeCity.Enterprise.Data.DataEngine.Definitions.Region;
using Report = GrapeCity.Enterprise.Data.DataEngine.Definitions.Report;
namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
    /// <summary>
    /// Report builder
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static partial class ReportBuilder
    {
        /// <summary>
        /// Keeps only the palette colors that are expressions; constant colors are dropped, and the
        /// result is materialized as a list.
        /// </summary>
        private static IEnumerable<ExpressionInfo> Exprs(CustomPaletteColorsCollection chartCustomPaletteColors)
        {
            return chartCustomPaletteColors.Cast<ExpressionInfo>().Where(expressionInfo => expressionInfo.IsExpression).ToList();
        }

        /// <summary>
        /// A report with no explicit sections is treated as one synthetic section built from the
        /// report's own Body, Width, header and footer.
        /// </summary>
        private static IEnumerable<ReportSection> GetSections(this ActiveReports.PageReportModel.Report report)
        {
            if (report.ReportSections.Count > 0)
            {
                return report.ReportSections;
            }

            var section = new ReportSection { Body = report.Body, Width = report.Width, Page = { PageHeader = report.PageHeader, PageFooter = report.PageFooter } };
            ((ReportComponent)section).Parent = report;
            return new[] { section };
        }

        /// <summary>
        /// Create datamodel from report
        /// </summary>
        /// <param name="ctx">Report builder context</param>
        /// <param name="root">Report</param>
        /// <returns>Datamodel</returns>
        public static Report Build(Context ctx, ActiveReports.PageReportModel.Report root, bool handleEmptyGroups = true)
        {
            // BuildReport reads ctx.ReportInternalName, so the registration has to happen before
            // it runs.
            ctx.ReportInternalName = ctx.ReportStore.RegisterReport(ctx.Report);
            return BuildReport(ctx, root, handleEmptyGroups);
        }

        internal static Report BuildReport(Context ctx, ActiveReports.PageReportModel.Report root, bool handleEmptyGroups)
        {
            var name = ctx.ReportInternalName;
            var regions = new List<Region>();
            var reportItems = new List<ReportItem>();
            foreach (var section in GetSections(root))
            {
                // CurrentSection is updated before this section's items are gathered and turned
                // into regions.
                ctx.CurrentSection = section;

                // Containers are taken in header, footer, body order, and GetScopeItems expands
                // each container's items into one flat array.
                var items = Containers(new IRdlContainer[] { section.Page.PageHeader, section.Page.PageFooter, section.Body })
                    .SelectMany(t => GetScopeItems(ctx, t.ReportItems))
                    .ToArray();
                reportItems.AddRange(items);

                // Toggles and sorts are registered for every scope item, not only for the items
                // that become regions.
                ctx.RegisterToggleAndSort(items);
                // Only items that pass IsRegion become regions here, with topLevel set to true, so
                // that BuildDataRegion requests their dataset.
                var rl = Regions(ctx, items.Where(IsRegion), true, handleEmptyGroups);
                regions.AddRange(rl);
            }

            // Fields declared on the report and fields used by report items are merged, and Uniq
            // removes duplicates.
            var fields = EnumerableExtensions2.Uniq(Concat(Fields(root), Fields(reportItems, ctx)));
            // The flag is combined with |=, so a true value set earlier, including inside Regions,
            // is never cleared here.
            ctx.ReportStore.HasReportItemsReferences |= reportItems.Any(item => HasReportItemsReferences(item.GetExpressions()));
            // The set compares regions by reference. Regions claimed by a dataset are removed from
            // it, and whatever remains is emitted at report level.
            var filteredRegions = new HashSet<Region>(regions, new ObjectRefComparer<Region>());
            var dataSets = ctx.DataSetRefs.Select(p =>
            {
                // For example, if "Orders" maps to table1 and chart1 and both are still in the
                // set, both become children of the Orders DataSet and are removed, so neither
                // appears twice.
                var refs = p.Value.Where(filteredRegions.Contains).ToArray();
                foreach (var region in refs)
                {
                    filteredRegions.Remove(region);
                }

                // Names match case-insensitively, and a reference to a dataset that does not exist
                // throws.
                var ds = root.DataSets.FirstOrDefault(t =>
                    string.Equals(t.Name, p.Key, StringComparison.InvariantCultureIgnoreCase));

                if (ds == null)
                {
                    throw DataBuilderException.DataSetNotFound(p.Key);
                }

                var serverDs = GetServerDataset(ds, ctx.ResourceLocator);
                return MakeDataSet(ds, serverDs, null, refs);
            }).ToArray();

            // Datasets that no region claimed still get a DataSet region with no child regions. A
            // dataset is skipped if a leftover region has the same name or a DataSet was already
            // built for it.
            var restDataSets = root.DataSets.Where(x => filteredRegions.Any(y => y.Name == x.Name) == false)
                .Where(ds => dataSets.All(t => t.Name != ds.Name)).Select(ds => MakeDataSet(ds, GetServerDataset(ds, ctx.ResourceLocator), null, Array.Empty<Region>()));

            // The content order is claimed datasets, then unclaimed regions, then the remaining
            // datasets.
            return new Report(name, new Content(fields, Concat(dataSets, filteredRegions, restDataSets)));
        }

        private static bool HasReportItemsReferences(ExpressionInfo[] fields)
        {
            return fields.Any(x => x.GetReferencedReportItems().Length != 0);
        }

        /// <summary>
        /// Returns null when the dataset is not shared. An InvalidOperationException from
        /// resolution is swallowed and also yields null, so only the local definition is used.
        /// </summary>
        private static IDataSet GetServerDataset(IDataSet dataSet, ResourceLocator resourceLocator)
        {
            IDataSet serverDataSet = null;
            try
            {
                if (dataSet.SharedDataSet != null)
                {
                    serverDataSet = SharedDataSetResolver.ResolveSharedDataSet(dataSet, resourceLocator);
                }
            }
            catch (InvalidOperationException)
            {
            }

            return serverDataSet;
        }

        private static Region MakeDataSet(IDataSet ds, IDataSet serverDataSet, Parameter[] parameters, Region[] dataSetRegions)
        {
            // Content fields come from the interactive filter expressions when the dataset has
            // any; otherwise the fields are null and only the child regions are kept.
            var dataSetContent = new Content(ds is ActiveReports.PageReportModel.DataSet { InteractiveFilters: { Count: > 0 } } dataSetI ? Fields(dataSetI.InteractiveFilters.Select(x => x.Expression)) : null, dataSetRegions);
            var fields = ds.Fields.Select(f => f.Name).ToArray();

            // Filters from the resolved shared dataset are appended after the local ones.
            var allFilters = serverDataSet == null
                ? ds.Filters
                : Concat(ds.Filters, serverDataSet.Filters);
            IEnumerable<Parameter> dsParameters;
            // A nested dataset gets one placeholder parameter, "#dummy" = "0", instead of its
            // query parameters.
            if (ds.IsNested())
            {
                dsParameters = new[]
                {
                    new Parameter("#dummy", "0")
                };
            }
            else
            {
                // Each query parameter is replaced by the first supplied parameter with the same
                // name, ignoring case, or else rebuilt from the query's own name and value. For
                // example, query parameter "Id" with supplied "id" = "5" gives "id" = "5". If
                // QueryParameters is null, the parameter sequence is null.
                dsParameters = ds.Query.QueryParameters?.Select(p =>
                {
                    var matching = (parameters ?? Enumerable.Empty<Parameter>()).Where(dp => string.Equals(dp.Name, p.Name, StringComparison.OrdinalIgnoreCase));
                    return matching.Any() ? matching.First() : new Parameter(p.Name, p.Value);
                });
            }
            return new DataSet(ds.Name, Filters(allFilters), dataSetContent, fields, dsParameters);
        }

        private static bool IsRegion(ReportItem item)
        {
            switch (item)
            {
                case DataRegion _:
                case ActiveReports.PageReportModel.Map _:
                case Subreport _:
                    return true;

                // A custom report item counts as a region only when it has CustomData.
                case ActiveReports.PageReportModel.CustomReportItem { CustomData: { } }:
                    return true;
                default:
                    return false;
            }
        }

        private static IEnumerable<Region> Regions(
            Context ctx,
            IEnumerable<ReportItem> items,
            bool topLevel = false,
            bool handleEmptyGroups = true)
        {
            // The handleEmptyGroups argument is passed on to the per-item overload.
            return items.SelectMany(x => Regions(ctx, x, topLevel, handleEmptyGroups));
        }

        /// <summary>
        /// Walks from the component up through its parents and returns the context registered for
        /// the nearest ReportItem ancestor, or the component itself. If none is found, the given
        /// context is returned.
        /// </summary>
        private static Context GetContext(Context ctx, IReportComponent cmp)
        {
            do
            {
                if (cmp is ReportItem ri && ctx.PartItemContexts.TryGetValue(ri, out var partCxt))
                {
                    return partCxt;
                }

                cmp = cmp.Parent;
            }
            while (cmp != null);

            return ctx;
        }

        private static IEnumerable<Region> Regions(Context context, ReportItem reportItem, bool topLevel = false, bool handleEmptyGroups = true)
        {
            if (reportItem is null)
                return Enumerable.Empty<Region>();

            var ctx = GetContext(context, reportItem);
            // The reference flag is updated for every item visited, including nested ones reached
            // through recursion.
            context.ReportStore.HasReportItemsReferences |= HasReportItemsReferences(reportItem.GetExpressions());

            var newDataSetInfo = GetDataSetName(reportItem);
            if (!string.IsNullOrEmpty(newDataSetInfo))
            {
                var ds = ctx.Report.DataSets.FirstOrDefault(t =>
                    string.Equals(t.Name, newDataSetInfo, StringComparison.InvariantCultureIgnoreCase));

                if (ds == null)
                {
                    throw DataBuilderException.DataSetNotFound(newDataSetInfo);
                }

                // A wrapping DataSet region is built when the item's dataset differs from the
                // current one and one of these holds: a dataset is already current, the dataset is
                // nested, or the report is a fixed-page report with more than one dataset. For
                // example, a top-level table with no current dataset, a non-nested dataset and a
                // single dataset falls through to RegionsInternal instead.
                if (ctx.CurrentDataSet != newDataSetInfo && (!string.IsNullOrEmpty(ctx.CurrentDataSet) || ds.IsNested() || ctx.Report.IsFixedPageReport && ctx.DataSetsCount > 1))
                {
                    var dataSetParams = GetDataSetParameters(reportItem).Select(p => new Parameter(p.Name, p.Value)).ToArray();
                    var serverDs = GetServerDataset(ds, ctx.ResourceLocator);
                    // Children are built with topLevel false, so BuildDataRegion does not request
                    // the dataset again for regions already wrapped here.
                    var childContent = RegionsInternal(ctx, reportItem, false).ToArray();
                    var newRegion = MakeDataSet(ds, serverDs, dataSetParams, childContent);
                    return new[] { newRegion };
                }
            }
            return RegionsInternal(ctx, reportItem, topLevel, handleEmptyGroups);
        }

        private static IEnumerable<Region> RegionsInternal(Context ctx, ReportItem reportItem, bool topLevel, bool handleEmptyGroups = true)
        {
            // Arm order matters: a custom item without CustomData is matched first and recurses
            // into its child items, so BandedList handling applies only to custom items that have
            // CustomData.
            var region = reportItem switch
            {
                DataRegion dataRegion => new Region[] { BuildDataRegion(ctx, dataRegion, topLevel, handleEmptyGroups) },
                ActiveReports.PageReportModel.Map map => Map.Build(ctx, map, topLevel),
                Subreport subreport => MakeSubreportRegion(ctx, subreport, topLevel),
                ActiveReports.PageReportModel.CustomReportItem { CustomData: null } report => Regions(ctx, report.ReportItems, topLevel),
                ActiveReports.PageReportModel.CustomReportItem report when report.Type == "BandedList" => new Region[] { BandedList.Build(ctx, report, topLevel) },
                ActiveReports.PageReportModel.CustomReportItem report => new Region[] { CustomReportItem.Build(ctx, report, topLevel) },
                _ => Enumerable.Empty<Region>(),
            };
            // Builders may return null, and those entries are dropped.
            return region.Where(x => x != null);
        }

        /// <summary>
        /// Returns null for any component that is neither a data region nor a custom report item.
        /// </summary>
        private static IEnumerable<ActiveReports.PageReportModel.Parameter> GetDataSetParameters(IReportComponent component) =>
            component switch
            {
                DataRegion dataRegion => dataRegion.DataSetParameters,
                ActiveReports.PageReportModel.CustomReportItem { CustomData: null } => Enumerable.Empty<ActiveReports.PageReportModel.Parameter>(),
                ActiveReports.PageReportModel.CustomReportItem customReportItem => customReportItem.CustomData.DataSetParameters,
                _ => null,
            };

        /// <summary>
        /// A data region's DataSetName is used first; the result is null when neither kind of item
        /// supplies a name.
        /// </summary>
        private static string GetDataSetName(IReportComponent component) =>
           (component as DataRegion)?.DataSetName ?? (component as ActiveReports.PageReportModel.CustomReportItem)?.CustomData?.DataSetName;

        private static Region BuildDataRegion(Context parent, DataRegion item, bool topLevel, bool handleEmptyGroups)
        {
            var ctx = parent.MakeChildContext(item);
            // A region without its own DataSetName inherits the parent's current dataset, and its
            // nested items see this value through the child context.
            ctx.CurrentDataSet = item.DataSetName ?? ctx.CurrentDataSet;
            var region = BuildRegion(item, handleEmptyGroups, ctx);
            // Only top-level data regions are passed to RequestDataSet; nested ones stay inside
            // their parent's region tree.
            if (topLevel)
            {
                ctx.RequestDataSet(region, item.DataSetName, item);
            }

            return region;
        }
    }
}
