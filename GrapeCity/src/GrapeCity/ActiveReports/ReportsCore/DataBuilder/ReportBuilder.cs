/*
 * Turns a page report model into a data-engine report definition made of dataset and region
 * definitions. Build walks the page header, page footer and body of each section and turns
 * region-like items into definitions through Regions, which dispatches on the item type. It then
 * reads the context's dataset references, which pair a dataset name with regions. Matching regions
 * are wrapped inside that dataset's definition, unclaimed regions stay at report level, and each
 * remaining non-nested dataset gets its own definition. Regions also wraps an item in a nested
 * dataset definition when it names a dataset other than the one in scope.
 */
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using Definitions = GrapeCity.Enterprise.Data.DataEngine.Definitions;

namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
    /// <summary>
    /// <para>This class is reserved for internal use by ActiveReports.</para>
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static partial class ReportBuilder
    {
        /// <summary>
        /// Keeps only palette colors written as expressions and drops constant colors; ToList
        /// materializes the result so the filter does not run again on each enumeration.
        /// </summary>
        private static IEnumerable<ExpressionInfo> Exprs(CustomPaletteColorsCollection colors)
        {
            return colors.Cast<ExpressionInfo>().Where(expr => expr.IsExpression).ToList();
        }

        /// <summary>
        /// A report without explicit sections is treated as one synthesized section. It carries the
        /// report's body, width, page header and footer, with the report as parent, so Build can
        /// loop over sections the same way in both cases.
        /// </summary>
        private static IEnumerable<ReportSection> GetSections(this Report report)
        {
            if (report.ReportSections.Count > 0)
                return report.ReportSections;
            var section = new ReportSection
            {
                Body = report.Body,
                Width = report.Width,
                Page =
                {
                    PageHeader = report.PageHeader,
                    PageFooter = report.PageFooter,
                },
                Parent = report,
            };
            return new[] { section };
        }
        /// <summary>
        /// Registers a fresh internal name for ctx.Report in the report store and records it on the
        /// context before any region is built. The same name becomes the name of the returned
        /// definition.
        /// </summary>
        public static Definitions.Report Build(Context ctx, Report root, bool handleEmptyGroups = true)
        {
            var rptName = ctx.ReportStore.GetNextReportName();
            ctx.ReportStore.Register(rptName, ctx.Report);
            ctx.ReportInternalName = rptName;
            var regions = new List<Definitions.Region>();
            var allReportItems = new List<ReportItem>();
            foreach (var section in root.GetSections())
            {
                // The current section is set on the context before this section's items are
                // gathered and built.
                ctx.CurrentSection = section;

                // Build PageHeader, PageFooter and Body regions
                var root2Items = Containers(new IRdlContainer[] { section.Page.PageHeader, section.Page.PageFooter, section.Body })
                    .SelectMany(container => GetScopeItems(ctx, container.ReportItems)).ToArray();
                // Items from every section are collected here, so field expressions in all bodies,
                // headers and footers reach the report-level field list.
                allReportItems.AddRange(root2Items);
                ctx.RegisterToggleAndSort(root2Items);

                // Only items passing IsRegion become regions. They are built as top level, so data
                // regions call RequestDataSet on the context.
                var regs = Regions(ctx, root2Items.Where(IsRegion), true, handleEmptyGroups);
                regions.AddRange(regs);
            }
            var rootExprs = Fields(root);
            var bodyExprs = Fields(allReportItems);
            // Uniq removes expressions that appear both at report level and in items.
            var fields = Concat(rootExprs, bodyExprs).Uniq().ToArray();

            // Uses a reference-equality set, so the removals below must hit the exact region
            // instances built above, and two separate regions never merge.
            var regionsSet = new HashSet<Definitions.Region>(regions, new ObjectRefComparer<Definitions.Region>());
            // Build DataSet and Regions above it
            var dataSets = ctx.DataSetRefs.Select(dataSetRef =>
            {
                // Takes only the listed regions still unclaimed. If two references list the same
                // region, it goes only under the first reference processed. Regions never claimed
                // stay in regionsSet and are placed at report level.
                var regs = dataSetRef.Value.Where(regionsSet.Contains).ToArray();
                //remove items from Processed list to avoid nesting DataSets in DataRegions
                foreach(var r in regs)
                {
                    regionsSet.Remove(r);
                }
                // Dataset names match case-insensitively with the invariant culture; a reference
                // to a missing dataset throws.
                var dataSet = root.DataSets.FirstOrDefault(candidate => string.Equals(candidate.Name, dataSetRef.Key, StringComparison.InvariantCultureIgnoreCase));
                if(dataSet == null)
                    throw DataBuilderException.DataSetNotFound(dataSetRef.Key);

                var serverDataSet = GetServerDataset(dataSet, ctx.ResourceLocator);
                var content = new Definitions.Content(null, regs);
                // No parameters are passed, so every query parameter keeps its own name and value.
                return MakeDataSet(dataSet, serverDataSet, null, content);

            }).ToArray();
            // Build the remaining top-level DataSets
            var dataSetRegions =
                root.DataSets
                    .Where(dataSet => !dataSet.IsNested())
                    .Where(dataSet =>
                    {
                        var ds = dataSet;
                        // Skips datasets already built for a reference; this check compares names
                        // exactly and is case-sensitive.
                        return dataSets.All(built => built.Name != ds.Name);
                    })
                    .Select(dataSet =>
                    {
                        var serverDataset = GetServerDataset(dataSet, ctx.ResourceLocator);
                        return MakeDataSet(dataSet, serverDataset, null);
                    });
            // Order of content: datasets holding claimed regions, then unclaimed regions, then the
            // other top-level datasets.
            return new Definitions.Report(rptName, new Definitions.Content(fields, Concat(dataSets, regionsSet, dataSetRegions)));
        }

        /// <summary>
        /// Resolves a shared dataset only when one is referenced. An InvalidOperationException
        /// during resolution yields null, and the dataset is then built from its own definition
        /// alone.
        /// </summary>
        private static IDataSet GetServerDataset(IDataSet dataSet, ResourceLocator locator)
        {
            IDataSet serverDataSet = null;
            try
            {
                if (dataSet.SharedDataSet != null)
                    serverDataSet = SharedDataSetResolver.ResolveSharedDataSet(dataSet, locator);
            }
            catch (InvalidOperationException)
            {
            }
            return serverDataSet;
        }

        /// <summary>
        /// For a non-nested dataset, each query parameter is replaced by a supplied parameter with
        /// the same name, ignoring case. For example, query parameters A and B with supplied a=5
        /// give a=5 and B with its query value. A nested dataset always gets one "#dummy"
        /// parameter, and null QueryParameters give null.
        /// </summary>
        private static Definitions.Region MakeDataSet(IDataSet dataSet, IDataSet serverDataSet, Definitions.Parameter[] dataSetParameters, Definitions.Content content = null)
        {
            var parameters = dataSetParameters;
            var fields = dataSet.Fields.Select(field => field.Name).ToArray();
            // Filters of a resolved shared dataset are appended after the local ones.
            var filters = serverDataSet == null ? dataSet.Filters : Concat(dataSet.Filters, serverDataSet.Filters);
            var queryParams = !dataSet.IsNested()
                ? dataSet.Query.QueryParameters?.Select(queryParameter =>
                {
                    var p = queryParameter;
                    var par = (parameters ?? Enumerable.Empty<Definitions.Parameter>()).Where(param => string.Equals(param.Name, p.Name, StringComparison.OrdinalIgnoreCase));
                    if (par.Any())
                        return par.First();
                    else
                        return new Definitions.Parameter(p.Name, p.Value);
                })
                : new[] { new Definitions.Parameter("#dummy", "0") }.AsEnumerable();
            return new Definitions.DataSet(dataSet.Name, Filters(filters), content, fields, queryParams);
        }

        /// <summary>
        /// A custom report item counts as a region only with custom data; without it, its child
        /// items are walked instead by RegionsInternal.
        /// </summary>
        private static bool IsRegion(ReportItem item)
        {
            switch (item)
            {
                case DataRegion _:
                case PageReportModel.Map _:
                case Subreport _:
                case PageReportModel.CustomReportItem customItem when customItem.CustomData != null:
                    return true;
                default:
                    return false;
            }
        }

        private static IEnumerable<Definitions.Region> Regions(Context ctx, IEnumerable<ReportItem> items, bool topLevel = false,
                                                   bool handleEmptyGroups = true)
        {
            return items.SelectMany(item => Regions(ctx, item, topLevel, handleEmptyGroups));
        }

        /// <summary>
        /// Walks from the component up through its parents. The first one registered as a part
        /// item, itself included, supplies the context; if none is found, the given context is
        /// used.
        /// </summary>
        private static Context GetContext(Context ctx, IReportComponent component)
        {
            do
            {
                if (component is ReportItem item && ctx.PartItemContexts.TryGetValue(item, out var partContext))
                    return partContext;
                component = component.Parent;
            } while (component != null);
            return ctx;
        }

        /// <summary>
        /// Returns no regions for a null item.
        /// </summary>
        private static IEnumerable<Definitions.Region> Regions(Context context, ReportItem item, bool topLevel = false,
                                                   bool handleEmptyGroups = true)
        {
            if (item == null)
                return Enumerable.Empty<Definitions.Region>();

            var ctx = GetContext(context, item);
            var dataSetName= GetDataSetName(item);
            if(string.IsNullOrEmpty(dataSetName)==false)
            {
                var dataSet = ctx.Report.DataSets.FirstOrDefault(ds => string.Equals(ds.Name, dataSetName, StringComparison.InvariantCultureIgnoreCase));
                if(dataSet == null)
                    throw DataBuilderException.DataSetNotFound(dataSetName);

                // The item is wrapped in a nested dataset when it names a dataset other than the
                // one in scope and either some dataset is already in scope or the named dataset is
                // nested. For example, a table bound to "Customers" inside a list over "Orders"
                // becomes a "Customers" dataset holding the table. A non-nested dataset with none
                // in scope falls through and is registered by Build instead.
                if(ctx.CurrentDataSet != dataSetName && (string.IsNullOrEmpty(ctx.CurrentDataSet) == false || dataSet.IsNested()))
                {
                    
                    // GetDataSetName is non-empty only for data regions and custom items, so the
                    // null fallback of GetDataSetParameters is not reached here.
                    var parameters = GetDataSetParameters(item).Select(parameter => new Definitions.Parameter(parameter.Name, parameter.Value)).ToArray();
                    var serverDataSet = GetServerDataset(dataSet, ctx.ResourceLocator);
                    // Built without the top-level flag, so these regions stay inside this dataset
                    // and are not requested again at report level.
                    var regs = RegionsInternal(ctx, item).ToArray();
                    var content = new Definitions.Content(null, regs);
                    var dataset = MakeDataSet(dataSet, serverDataSet, parameters, content);

                    return new[] { dataset };
                }
            }

            return RegionsInternal(ctx, item, topLevel, handleEmptyGroups);

        }

        private static IEnumerable<Definitions.Region> RegionsInternal(Context ctx, ReportItem item, bool topLevel = false,
                                                   bool handleEmptyGroups = true)
        {
            IEnumerable<Definitions.Region> regions;
            switch (item)
            {
                case DataRegion dataRegion:
                    regions = new[] { BuildDataRegion(ctx, dataRegion, topLevel, handleEmptyGroups) };
                    break;
                case PageReportModel.Map map:
                    regions = Map.Build(ctx, map, topLevel);
                    break;
                case Subreport subreport:
                    regions = MakeSubreportRegion(ctx, subreport, topLevel);
                    break;
                case PageReportModel.CustomReportItem customItem:
                    // A custom item without custom data passes its children on with
                    // handleEmptyGroups forced to true; one with custom data builds as a banded
                    // list when its type is "BandedList", otherwise as a custom item.
                    regions = (customItem.CustomData == null
                        ? Regions(ctx, customItem.ReportItems, topLevel, true)
                        : (customItem.Type == "BandedList" ? new[] { BandedList.Build(ctx, customItem, topLevel) } : new[] { CustomReportItem.Build(ctx, customItem, topLevel) }));
                    break;
                default:
                    regions = Enumerable.Empty<Definitions.Region>();
                    break;
            }
            // Null results, such as unsupported data region types from BuildRegion, are dropped
            // here.
            return regions.Where(region => region != null);
        }

        private static IEnumerable<Parameter> GetDataSetParameters(IReportComponent component)
        {
            switch (component)
            {
                case DataRegion dataRegion:
                    return dataRegion.DataSetParameters;
                case PageReportModel.CustomReportItem customItem:
                    // An item without custom data gives an empty sequence, unlike other component
                    // types, which give null.
                    return (customItem.CustomData == null) ? Enumerable.Empty<Parameter>() : customItem.CustomData.DataSetParameters;
            }
            return null;
        }

        private static string GetDataSetName(IReportComponent component)
        {
            switch (component)
            {
                case DataRegion dataRegion:
                    return dataRegion.DataSetName;
                case PageReportModel.CustomReportItem customItem:
                    return (customItem.CustomData == null) ? null : customItem.CustomData.DataSetName;
            }
            return null;
        }

        private static Definitions.Region BuildDataRegion(Context parent, DataRegion dataRegion, bool topLevel, bool handleEmptyGroups)
        {
            // Create context
            var ctx = parent.MakeChildContext(dataRegion);
            // A region without its own dataset name inherits the one already in scope.
            ctx.CurrentDataSet = dataRegion.DataSetName ?? ctx.CurrentDataSet;

            // Build region and related
            var r = BuildRegion(dataRegion, handleEmptyGroups, ctx);

            // Register DataRegion
            if (topLevel)
                ctx.RequestDataSet(r, dataRegion.DataSetName, dataRegion);

            // Return
            return r;
        }

        private static Definitions.Region BuildRegion(DataRegion dataRegion, bool handleEmptyGroups, Context ctx)
        {
            switch (dataRegion)
            {
                case List list:
                    return BuildList(list, ctx);
                case PageReportModel.Table table:
                    return Table.Build(ctx, table);
                case PageReportModel.Tablix tablix:
                    return Tablix.Build(ctx, tablix);
                case PageReportModel.Matrix matrix:
                    return Matrix.Build(ctx, matrix);
                case PageReportModel.Chart chart:
                    return Chart.Build(ctx, chart);
                case PageReportModel.DV.Chart dvChart:
                    return DVChart.Build(ctx, dvChart);
                case PageReportModel.FixedPage fixedPage:
                    return FixedPage.Build(ctx, fixedPage, handleEmptyGroups);
            }
            // Data region types not listed yield null, which RegionsInternal filters out.
            return null;
        }

        private static Definitions.List BuildList(List list, Context parent)
        {
            // These are the list's own field expressions, kept apart from the detail content built
            // below.
            var itemExprs = Fields(list).Uniq().ToArray();

            // Build sorting
            var ctx2 = parent.MakeChildContext(list.Grouping);
            // Items are gathered and registered on the grouping's child context before sort fields
            // are read from that same context.
            var allItems = GetScopeItems(ctx2, list.ReportItems).ToArray();
            ctx2.RegisterToggleAndSort(allItems);
            var sortFields = ctx2.GetSortFields(list.Grouping);
            var exprs = new List<ExpressionInfo>();
            // A hidden-state expression is added to the fields so it is carried in the list's
            // detail content.
            if (list.Visibility != null && list.Visibility.Hidden.IsExpression)
                exprs.Add(list.Visibility.Hidden);

            // Group, item, sort, visibility and action expressions are merged and deduplicated
            // into the detail content's field list.
            var fields = Concat(GroupFields(list.Grouping), Fields(allItems), sortFields, exprs, Fields(list.Action)).Uniq().ToArray();

            // Build regions
            var regions = Regions(ctx2, allItems.Where(IsRegion));

            // Make List
            return new Definitions.List(list.Name,
                new Definitions.Content(itemExprs, null),
                Filters(list.Filters),
                Group(list.Grouping),
                Sort(list.Sorting),
                new Definitions.Content(fields, regions.ToArray()),
                false);
        }
    }
}
