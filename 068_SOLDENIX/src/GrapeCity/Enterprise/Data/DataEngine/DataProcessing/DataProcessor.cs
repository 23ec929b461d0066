/*
 * Turns a report definition into a tree of closures that build an aggregate tree lazily, then
 * passes that tree to DataTreeGenerator to build the result data tree. Run preprocesses the
 * definition with DataPipeline.Process and compiles region functions recursively: MakeRegionFn
 * picks a builder by region type, and each builder calls MakeScopeFn for its content, which calls
 * MakeRegionFn for the nested regions. Every closure from one DataProcessor draws new scope ids
 * from the same counter unless its context already carries an id. Tablix axes are built as
 * TxMember nodes whose child lists are computed once and then cached, so leaf ids stay stable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.DataEngine.Collections;
using GrapeCity.Enterprise.Data.DataEngine.Def;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.DataEngine.Extensions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using GrapeCity.Data.DataEngine.Functions;
using static GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.Eval;

namespace GrapeCity.Enterprise.Data.DataEngine.DataProcessing
{
    /// <summary>
    /// Drives data engine data processing and serves as its main entry point.
    /// </summary>
    /// <remarks>
    /// The data engine implementation benefits greatly from lazy evaluation.
    ///
    /// This class preprocesses a definition and uses the resulting functions
    /// to produce a series of record sets that comprise the data tree hierarchy.
    ///
    /// Preprocessing itself takes the result tree structure and makes a number
    /// of passes over it to generate code suitable for lazy evaluation. All of
    /// the processing happens in <see cref="Run(Report,ReportContextFn,InteractiveState)" />;
    /// nothing actually evaluates until the enclosing closure is called.
    /// </remarks>
    public class DataProcessor
    {
        /// <summary>
        /// Pairs the aggregate tree with the generated data tree, each snapshotted against its
        /// matching part of the processed definition.
        /// </summary>
        public struct Result
        {
            public readonly DataTree<Aggregate>.Snapshot AggregateTree;
            public readonly DataTree<object>.Snapshot DataTree;

            public Result(
                DataTree<Aggregate>.Snapshot aggregateTree,
                DataTree<object>.Snapshot dataTree)
            {
                AggregateTree = aggregateTree;
                DataTree = dataTree;
            }
        }

        /// <summary>
        /// The null check runs before makeContext is called. makeContext is called here with no
        /// parameters for the top-level report and is also kept for building subreport contexts
        /// later.
        /// </summary>
        public static Result Run(
            Report report,
            ReportContextFn makeContext,
            InteractiveState interactiveState = null)
        {
            if (report == null)
            {
                throw new ArgumentNullException(nameof(report));
            }

            // Initialize the report context
            var reportContext = makeContext(report, NoParameters);

            // Pre-process the definition
            var definition = DataPipeline.Process(report, reportContext.DataSets);

            // Initialize context
            var context = new DataProcessor(makeContext);

            // Create the region function
            var reportRegionFn = context.MakeReportRegionFn(null, definition.Aggregate);
            // The lookup store uses the same data sets and expression context as the report, so
            // lookups see data sets after their report-level filters.
            var dataTreeContext = new DataTreeContext(reportContext.DataSets, CreateLookupStore(report, reportContext.DataSets, reportContext.ExpressionContext));

            // The starting context has no data of its own; MakeReportRegionFn takes the report
            // data sets' Data as the root record set.
            var aggregateTree = reportRegionFn(reportContext, RegionContext.CreateInstance(dataTreeContext, null, reportContext.ExpressionContext));

            // Process the inflated tree
            var root = DataTreeGenerator.Generate(
                definition.Result,
                definition.Aggregate,
                aggregateTree,
                interactiveState,
                reportContext.ExpressionContext,
                makeContext);

            // Both snapshots take the root scope, so a caller gets the aggregate and data trees
            // for the same run.
            return new Result(
                new DataTree<Aggregate>.Snapshot(definition.Aggregate, aggregateTree.Scope),
                new DataTree<object>.Snapshot(definition.Result, root.Scope));
        }

        /// <summary>
        /// Runs the report with a set of data passed in as parameters instead of obtained through the data sets
        /// </summary>
        public static DataTree<object>.DataRegion Run(Report report, Dictionary<string, IEnumerable<Record>> dataset)
        {
            // Forwards with no expression context.
            return Run(report, dataset, null);
        }

        /// <summary>
        /// There is no ReportContextFn here, so the region tree is built with MakeSimpleRegionFn
        /// from the caller's record lists rather than from report data sets.
        /// </summary>
        internal static DataTree<object>.DataRegion Run(Report report, IDictionary<string, IEnumerable<Record>> dataset, IExpressionContext ctx = null)
        {
            if (report == null)
            {
                throw new ArgumentNullException(nameof(report));
            }
            // No data set source is given to preprocessing; record sets come only from the dataset
            // dictionary.
            var definition = DataPipeline.Process(report, null);

            // Initialize context
            var context = new DataProcessor(null);

            // Create the region function
            var reportRegionFn = context.MakeSimpleRegionFn(null, definition.Aggregate);

            // Each list is wrapped in a RecordSet once, so every request for a name returns the
            // same RecordSet instance.
            var data = dataset.ToDictionary(t => t.Key, t => new RecordSet(t.Value));
            var recordSetProvider = RecordSetProvider.Create(
                args =>
                {
                    // Only parameterless requests are served. A null Parameters array makes the
                    // comparison false and returns null. A request for a known name with no
                    // parameters returns its RecordSet; any request with parameters returns null.
                    if (args.Parameters?.Length == 0 && data.TryGetValue(args.Name, out var result))
                    {
                        return result;
                    }
                    return null;
                });

            var dataTreeContext = new DataTreeContext(recordSetProvider, CreateLookupStore(report, recordSetProvider, ctx));
            // The root data is the first value the dictionary enumerates. An empty dictionary
            // makes First throw InvalidOperationException.
            var aggregateTree = reportRegionFn(RegionContext.CreateInstance(dataTreeContext, data.Values.First(), ctx));

            // Process the inflated tree
            return DataTreeGenerator.Generate(
                definition.Result,
                definition.Aggregate,
                aggregateTree,
                null,
                null,
                null);
        }

        /// <summary>
        /// Kept for subreport functions, which call it to build the nested report's context with
        /// the evaluated subreport parameters.
        /// </summary>
        private readonly ReportContextFn _makeContext;
        /// <summary>
        /// Issues scope ids for scopes whose context does not already carry one.
        /// </summary>
        private readonly Func<int> _nextScopeId;

        /// <summary>
        /// Private constructor to prevent unintended usage
        /// </summary>
        private DataProcessor(ReportContextFn makeContext, Func<int> nextScopeId = null)
        {
            _makeContext = makeContext;
            // The counter lives in the closure and is pre-incremented, so the default ids are 1,
            // 2, 3 and so on, separately for each DataProcessor instance.
            var scopeId = 0;
            _nextScopeId =                 nextScopeId ?? (()=> { return ++scopeId; });
        }

        private static DataParameter[] NoParameters = Array.Empty<DataParameter>();

        /// <summary>
        /// Builds a lookup store that loads a data set by name. Data is fetched through a nested
        /// context whose own lookup store reads the provider directly. If the report content has a
        /// DataSet region with that name, that data set's filter is applied. Otherwise the raw
        /// record set is returned.
        /// </summary>
        private static LookupStore<ExpressionInfo> CreateLookupStore(Report report, RecordSetProvider recordSetProvider, IExpressionContext expressionContext)
        {
            return new LookupStore<ExpressionInfo>(
                dataset =>
                {
                    var ctx = RegionContext.CreateInstance(
                        new DataTreeContext(recordSetProvider, new LookupStore<ExpressionInfo>(recordSetProvider.GetDataSet)),
                        recordSetProvider.GetDataSet(dataset), expressionContext);
                    var ds = report.Content.Regions.OfType<DataSet>().FirstOrDefault(d => d.Name == dataset);
                    if (ds == null)
                    {
                        return ctx.Data;
                    }
                    var filter = RegionFilters.MakeRegionFilter(ds, ds);
                    var result = RegionFilters.Apply(ctx, filter);
                    return result.Data;
                });
        }

        /// <summary>
        /// Create region function from a definition
        /// </summary>
        private RegionFn MakeRegionFn(DataSet dataSet, Region def, DataSet parentDataSet)
        {
            // Dispatches on the runtime region type. Any type not listed gets a simple region that
            // passes data through its filter unchanged.
            switch (def)
            {
                case List list:
                    return MakeListFn(dataSet, list, parentDataSet);
                case Tablix tablix:
                    return MakeTablix(dataSet, tablix, parentDataSet);
                case Subreport subreport:
                    return MakeSubreportFn(dataSet, subreport);
                case DataSet ds:
                    // The nested data set becomes the current data set, and the enclosing one
                    // becomes its parent for parameter compilation.
                    return MakeDataSetFn(ds, dataSet);
                default:
                    return MakeSimpleRegionFn(dataSet, def);
            }
        }

        /// <summary>
        /// Create a list function from a definition
        /// </summary>
        private RegionFn MakeListFn(DataSet dataSet, List def, DataSet parentDataSet = null)
        {
            // Content is evaluated once over the list's merged data. Group content is evaluated
            // once per surviving group member.
            var scopeFn = MakeScopeFn(dataSet, def.Content);
            var groupScopeFn = MakeScopeFn(dataSet, def.GroupContent);
            var listFilter = RegionFilters.MakeRegionFilter(def, dataSet, parentDataSet);
            var sortFn = MakeSortFn(dataSet, def);
            return exc =>
            {
                var data = RegionFilters.Apply(exc, listFilter);

                // Groups with no records are dropped. The list data is then rebuilt from the
                // remaining members, so content aggregates cover only records that survived
                // grouping and group filtering.
                var members = sortFn(data).Where(d => d.Data.Any());
                data = MergeContexts(members, data.Context, data.ExpressionContext);

                return new DataTree<Aggregate>.List(
                    scopeFn(data),
                    () =>
                    {
                        var scopes = members.Select(member => groupScopeFn(member));
                        // With HandleEmptyGroups set and no group left, one group scope is built
                        // over the whole list data, so the group content still appears once.
                        if (def.HandleEmptyGroups && !scopes.Any())
                        {
                            scopes = new[] { groupScopeFn(data) };
                        }
                        // Memoizing keeps the group scopes, and the ids they draw, the same across
                        // repeated enumeration.
                        return scopes.Memoize();
                    },
                    def.Name);
            };
        }

        /// <summary>
        /// Groups the data, filters the groups, and sorts them. If the group content holds exactly
        /// one nested list that has group content, each member's data is replaced by the merged
        /// data of that nested list's surviving groups. This repeats down the chain, so a parent
        /// group whose child groups are all filtered out becomes empty and is dropped in
        /// MakeListFn.
        /// </summary>
        private static Func<RegionContext, IEnumerable<RegionContext>> MakeSortFn(DataSet dataSet, List def)
        {
            var groupFn = GroupFunctionFactory.MakeFn(dataSet, def.Group, def.HandleEmptyGroups);
            var groupFilter = RegionFilters.MakeGroupFilter(def.Group, def.GroupContent, dataSet);
            var sort = SortFunctions.MakeFn(def.Sort, def.GroupContent, dataSet);
            return exc =>
            {
                var members = groupFilter(groupFn(exc));
                var lists = def.GroupContent.Regions.OfType<List>().ToArray();
                if (lists.Length == 1 && lists[0].GroupContent.Regions.Any())
                {
                    // ToArray forces the nested grouping here, once per call, instead of on every
                    // later enumeration.
                    members = members.Select(d => MergeContexts(MakeSortFn(dataSet, lists[0])(d), exc.Context, exc.ExpressionContext)).ToArray();
                }
                return sort(members);
            };
        }


        /// <summary>
        /// Concatenates the records of all contexts in order and keeps duplicates. The new context
        /// has no parent context.
        /// </summary>
        private static RegionContext MergeContexts(IEnumerable<RegionContext> contexts, DataTreeContext dataTreeContext, IExpressionContext expressionContext)
        {
            return RegionContext.CreateInstance(dataTreeContext, new RecordSet(contexts.SelectMany(ctx => ctx.Data)), expressionContext);
        }

        /// <summary>
        /// Create a simple region function from a definition. This one passes the parent
        /// context down the chain without changes.
        /// </summary>
        private RegionFn MakeSimpleRegionFn(DataSet dataSet, Region def)
        {
            // Regions without grouping get an empty group-scope array, so only their content scope
            // carries data.
            var scopeFn = MakeScopeFn(dataSet, def.Content);
            var filter = RegionFilters.MakeRegionFilter(def, dataSet, null);
            return exc =>
            {
                var data = RegionFilters.Apply(exc, filter);
                return new DataTree<Aggregate>.List(scopeFn(data), Array.Empty<DataTree<Aggregate>.Scope>(), def.Name);
            };
        }

        /// <summary>
        /// Create a data set function from a definition
        /// </summary>
        private RegionFn MakeDataSetFn(DataSet def, DataSet parentDataSet)
        {
            // The scope is compiled with the parent data set so nested regions can refer to it.
            var scopeFn = MakeScopeFn(def, def.Content, parentDataSet);
            if ( def.Content.IsEmpty) {
                // With empty content, the data set is never fetched. scopeFn is then EmptyScopeFn,
                // which accepts the null context and draws a fresh id.
                return a =>new DataTree<Aggregate>.List(scopeFn(null), Array.Empty<DataTree<Aggregate>.Scope>(), def.Name);
            }
            // Create a predicate function to filter out individual data records
            var filter = RegionFilters.MakeRegionFilter(def, def);
            var cc = CompileContextFactory.MakeCompileContext(parentDataSet);
            // Parameter expressions are compiled against the parent data set's fields. They are
            // evaluated for each invocation, so each parent context can fetch different data.
            var parameters = Array.ConvertAll(def.Parameters, p => new { p.Name, Eval = Compile(p.Value, cc) });
            return exc =>
            {
                var parameterValues = Array.ConvertAll(parameters, p => new DataParameter(p.Name, p.Eval(exc).ToObject()));
                // The provider receives the data set name, the evaluated parameters, the current
                // records and the parent name.
                var data = exc.Context.RecordSets.GetDataSet(def.Name, parameterValues, exc.Data, parentDataSet?.Name);
                // The fetched data gets a context chained to the calling context, so its filter
                // and scope can still reach the outer one.
                var ctx = RegionFilters.Apply(RegionContext.CreateInstance(exc.Context, data, exc.ExpressionContext, exc), filter);
                return new DataTree<Aggregate>.List(scopeFn(ctx), Array.Empty<DataTree<Aggregate>.Scope>(), def.Name);
            };
        }

        /// <summary>
        /// Builds the function for a whole report, main or subreport. It keeps the caller's lookup
        /// store, takes the report data sets' Data as starting records and, when that data exists,
        /// applies the filter of the first DataSet directly in the report content, or of null when
        /// there is none.
        /// </summary>
        private Func<ReportContext, RegionContext, DataTree<Aggregate>.DataRegion> MakeReportRegionFn(DataSet dataSet, Report def)
        {
            var regionFn = MakeSimpleRegionFn(dataSet, def);
            return (rc, ctx) =>
            {
                var subContext = RegionContext.CreateInstance(new DataTreeContext(rc.DataSets, ctx?.Context?.Lookup), rc.DataSets.Data, rc.ExpressionContext, ctx);
                if (rc.DataSets.Data != null)
                {
                    var filter = RegionFilters.MakeRegionFilter(def.Content.Regions.Where(region => region is DataSet).FirstOrDefault(), null, null);
                    subContext = RegionFilters.Apply(subContext, filter);
                }
                return regionFn(subContext);
            };
        }

        /// <summary>
        /// Create a subreport function from a definition
        /// </summary>
        private RegionFn MakeSubreportFn(DataSet dataSet, Subreport def)
        {
            var scopeFn = MakeScopeFn(dataSet, def.Content);
            var cc = CompileContextFactory.MakeCompileContext(dataSet);
            var parameters = Array.ConvertAll(def.Parameters, p => new { p.Name, Eval = Compile(p.Value, cc) });
            // A report name starting with "$" keeps the current data set as the compile scope for
            // the nested report. Any other name compiles it with no data set.
            var reportFn = MakeReportRegionFn(def.Report.Name.StartsWith("$") ? dataSet : null, def.Report);
            return exc =>
            {
                var subParameters = Array.ConvertAll(parameters, p => new DataParameter(p.Name, p.Eval(exc).ToObject()));
                var scope = scopeFn(exc);
                // The subreport's own scope is computed before this block, so its fields survive a
                // failure. A DataException propagates. Any other exception yields the subreport
                // with no child region.
                try
                {
                    var subContext = _makeContext(def.Report, subParameters);
                    var subRegion = reportFn(subContext, exc);
                    return new DataTree<Aggregate>.List(scope, new[] { subRegion.Scope }, null);
                }
                catch (System.Data.DataException)
                {
                    throw;
                }
                catch (Exception)
                {
                    return new DataTree<Aggregate>.List(scope, Array.Empty<DataTree<Aggregate>.Scope>(), null);
                }
            };
        }

        /// <summary>
        /// Create a region content scope function from a definition
        /// </summary>
        private ScopeFn MakeScopeFn(DataSet dataSet, Content cell, DataSet parentDataSet = null)
        {
            // Null or empty content needs no compilation and falls back to EmptyScopeFn.
            if (cell == null || cell.IsEmpty)
            {
                return EmptyScopeFn;
            }
            var cc = CompileContextFactory.MakeCompileContext(dataSet);
            var fields = FieldsFnFactory.MakeFn(cc, cell.Fields);
            // Nested region functions are compiled once per definition, not per evaluation.
            var regions = Array.ConvertAll(cell.Regions, r => MakeRegionFn(dataSet, r, parentDataSet));
            return ctx =>
            {
                // A context that already carries a scope id reuses it. Otherwise a fresh id is
                // drawn. Nested regions are evaluated lazily in a context carrying this id.
                var id = ctx.ScopeId ?? _nextScopeId();
                return new DataTree<Aggregate>.Scope(
                    fields(ctx),
                    () => ArrayExtensions.ConvertArray(regions, ctx.MakeContext(id), (fn, context) => fn(context)),
                    id);
            };
        }

        /// <summary>
        /// Accepts a null context because MakeDataSetFn calls it with null for data sets with empty
        /// content.
        /// </summary>
        private DataTree<Aggregate>.Scope EmptyScopeFn(RegionContext ctx)
        {
            var id = ctx == null || ctx.ScopeId == null ? _nextScopeId() : ctx.ScopeId.Value;
            return new DataTree<Aggregate>.Scope(null, id);
        }

        /// <summary>
        /// Create a tablix function from a definition
        /// </summary>
        private RegionFn MakeTablix(DataSet dataSet, Tablix tablix, DataSet parentDataSet = null)
        {

            // Operators to map building blocks to expressions
            var cornerFn = MakeScopeFn(dataSet, tablix.Content);
            // The tablix filter and sorts apply to the whole tablix data before any member is
            // built.
            var tablixFilter = RegionFilters.MakeRegionFilter(tablix, dataSet, parentDataSet);
            var sortFn = SortFunctions.MakeFn(tablix.Sorts, null, dataSet);

            // Each axis has its own counter. MakeMember takes child indices before its own, and
            // non-leaves get -1. Rows A (leaf) and B (children C, D) give A=0, C=1, D=2, B=-1.
            // These indices select the body row and body cell.
            var columnIdx = MakeIndexFn();
            var rowIdx = MakeIndexFn();
            var colFns = MakeMembers(dataSet, tablix.ColumnMembers, columnIdx);
            var rowFns = MakeMembers(dataSet, tablix.RowMembers, rowIdx);
            var bodyFns = Array.ConvertAll(tablix.Body, row => Array.ConvertAll(row.Cells, cell => MakeScopeFn(dataSet, cell)));
            // True when any column member, at any depth, is grouped. Then each cell's data is the
            // row and column data intersected. Otherwise cells use the row member's data alone.
            var is2D = tablix.ColumnMembers.Flatten(t => t.Members).Any(t => t.Group != null);

            return exc =>
            {
                exc = RegionFilters.Apply(exc, tablixFilter);
                exc = SortFunctions.Apply(exc, sortFn);

                var corner = cornerFn(exc);
                // Members are built under the corner's scope id, so top-level headers chain to the
                // corner scope.
                var rootCtx = exc.MakeContext(corner.Id);

                // Make structure functions
                TxMember[] columnMembers = null;
                // Both arrays start null because the leaf and id functions capture them before
                // assignment. They must be assigned before any member Id is read, and Id is
                // computed lazily for that reason.
                TxMember[] rowMembers = null;

                var getColumnLeafs = LeafIdentity.GetLeafsFn<TxMember>(() => columnMembers, m => m.IsLeaf,  m => m.Members, false);
                var getRowLeafs = LeafIdentity.GetLeafsFn<TxMember>(() => rowMembers, m => m.IsLeaf,  m => m.Members, true);
                var colId = LeafIdentity.MakeIdFn(getColumnLeafs);
                var rowId = LeafIdentity.MakeIdFn(getRowLeafs);

                columnMembers = Array.ConvertAll(colFns, fn => fn(rootCtx, colId));
                rowMembers = Array.ConvertAll(rowFns, fn => fn(rootCtx, rowId));

                var columnsData = Array.ConvertAll(columnMembers, m => m.MakeMember(rootCtx));
                var rowsData = Array.ConvertAll(rowMembers, m => m.MakeMember(rootCtx));

                // Collects the header scope ids of the built leaf members, which memberRows pairs
                // with the TxMember leaves by position through ZipEx.
                var colScopes = LeafIdentity.GetLeafsFn(() => columnsData, m => m.Id >= 0, m => m.Members, false)().Select(m => m.Header.Id);
                var rowScopes = LeafIdentity.GetLeafsFn(() => rowsData, m => m.Id >= 0, m=>m.Members,true)().Select(m => m.Header.Id);
                var rootScopeId = corner.Id;

                // If the row leaf's scope id is the corner's, the cell reuses the column's id, and
                // the reverse. If neither is, it returns null, so the cell scope draws a fresh id.
                int? getScopeId(int rowScopeId, int colScopeId)
                {
                    if (rowScopeId == rootScopeId)
                    {
                        return colScopeId;
                    }
                    if (colScopeId == rootScopeId)
                    {
                        return rowScopeId;
                    }
                    return null;
                }

                // Evaluated only when the Tablix requests its rows. It makes one cell for every
                // row leaf and column leaf pair, using bodyFns[row DefIndex][column DefIndex]. For
                // example, row leaf 2 and column leaf 1 use bodyFns[2][1].
                IEnumerable<DataTree<Aggregate>.TablixRow> memberRows()
                {
                    var columns = getColumnLeafs().ZipEx(colScopes, (m, c) => new { Member = m, ScopeId = c }).ToArray();
                    var rows = getRowLeafs().ZipEx(rowScopes, (m, c) => new { Member = m, ScopeId = c })
                        .Select(rowLeaf => new { rowLeaf, rowMember = rowLeaf.Member })
                        .Select(row => new { row, rowMemberData = is2D ? row.rowMember.Data : null });

                    return from resultRow in rows
                           let cells = from column in columns
                                       let columnMember = column.Member
                                       let bodyRow = bodyFns[resultRow.row.rowMember.DefIndex]
                                       let cellFn = bodyRow[columnMember.DefIndex]
                                       let data = is2D ? MakeCellData(resultRow.rowMemberData, columnMember.Data) : resultRow.row.rowMember.Data
                                       select cellFn(exc.MakeContext(data, getScopeId(resultRow.row.rowLeaf.ScopeId, column.ScopeId)))
                           select new DataTree<Aggregate>.TablixRow(cells.ToArray());
                }

                return new DataTree<Aggregate>.Tablix(corner, columnsData, rowsData, memberRows, tablix.Name);
            };
        }

        /// <summary>
        /// Keeps the records that appear in both the row and the column data, compared by their
        /// Index.
        /// </summary>
        private static RecordSet MakeCellData(RecordSet rowMember, RecordSet colMember)
        {
            var pRows = rowMember.Records.ToReadOnlyList();
            var pColumns = colMember.Records.ToReadOnlyList();
            return new RecordSet(pRows.Intersect(pColumns, t=>t.Index).Select(p => p).ToArray());
        }

        private delegate int IndexFn<in T>(T member);

        /// <summary>
        /// The returned closure keeps its own counter, so leaf indices are counted separately for
        /// each axis.
        /// </summary>
        private static IndexFn<TablixMember> MakeIndexFn()
        {
            var index = 0;
            return member =>
            {
                if (!member.IsLeaf())
                {
                     return -1;
                }
                var result = index;
                index += 1;
                return result;
            };
        }

        /// <summary>
        /// Builds one axis member under a region context, with the id function for that axis.
        /// </summary>
        private delegate TxMember MemberFn(RegionContext ctx, LeafIdentity.IdFn<TxMember> idFn);

        /// <summary>
        /// The first call computes and memoizes the members and drops the wrapped function. Later
        /// calls return the cached result whatever data they pass.
        /// </summary>
        private static MakeMembersFn Once(MakeMembersFn fn)
        {
            IEnumerable<TxMember> result = null;
            return data =>
            {
                if (result == null)
                {
                    result = fn(data).Memoize();
                    fn = null;
                }
                return result;
            };
        }

        private MemberFn[] MakeMembers(DataSet dataSet, TablixMember[] members, IndexFn<TablixMember> idx)
        {
            return Array.ConvertAll(members, m => MakeMember(dataSet, m, idx));
        }

        /// <summary>
        /// A grouped member becomes a collection with one child per group after filtering and
        /// sorting. Each child carries its group's data and builds its children in a context over
        /// that data. A static member optionally sorts the current context and carries its data.
        /// </summary>
        private MemberFn MakeMember(DataSet dataSet, TablixMember def, IndexFn<TablixMember> idx)
        {
            var isDynamic = def.Group != null;
            var groupFn = GroupFunctionFactory.MakeFn(dataSet, def.Group, false);
            var filter = RegionFilters.MakeGroupFilter(def.Group, def.Header, dataSet);
            var sort = SortFunctions.MakeFn(def.Sort, def.Header, dataSet);
            var childFns = MakeMembers(dataSet, def.Members, idx);
            var memberDef = new TxMemberInfo { DefIndex = idx(def), HeaderFn = MakeScopeFn(dataSet, def.Header) };
            // A collection has DefIndex -1 and is never a leaf, so its Id is always -1 and it
            // selects no body cell.
            var collectionDef = new TxMemberInfo { DefIndex = -1, IsCollection = true };
            return (ctx, idFn) =>
            {
                if (isDynamic)
                {
                    return TxMember.Create(
                        null,
                        collectionDef,
                        null,
                        data => sort(filter(groupFn(ctx))).Select(member => TxMember.Create(
                            idFn,
                            memberDef,
                            member.Data,
                            d => childFns.Select(fn => fn(ctx.MakeContext(d, null), idFn)))));
                }
                if (def.Sort != null && def.Sort.Any())
                {
                    ctx = SortFunctions.Apply(ctx, sort);
                }
                return TxMember.Create(idFn, memberDef, ctx.Data, d => childFns.Select(fn => fn(ctx, idFn)));
            };
        }

        private delegate IEnumerable<TxMember> MakeMembersFn(RecordSet data);

        /// <summary>
        /// One node of a tablix axis as grouping resolves it. It keeps the data, the definition
        /// index and the header function, and leaf ids are assigned lazily through the axis id
        /// function.
        /// </summary>
        private sealed class TxMember
        {
            public readonly RecordSet Data;
            public readonly int DefIndex;
            public readonly ScopeFn Header;
            public readonly bool IsCollection;
            public readonly MakeMembersFn MakeMembers;
            public readonly LeafIdentity.IdFn<TxMember> IdFn;

            public bool IsLeaf => !IsCollection && DefIndex >= 0;

            private Int32 _id = -1;

            public Int32 Id
            {
                get
                {
                    if (!IsLeaf)
                    {
                        return -1;
                    }
                    // The id is computed on first access and cached. A negative result is not
                    // treated as cached, so it would be asked for again.
                    return _id < 0 ? _id = IdFn(this) : _id;
                }
            }

            public IEnumerable<TxMember> Members
            {
                get { return MakeMembers(Data); }
            }

            private TxMember(LeafIdentity.IdFn<TxMember> idFn, TxMemberInfo def, RecordSet data,
                MakeMembersFn makeMembers)
            {
                Data = data;
                DefIndex = def.DefIndex;
                Header = def.HeaderFn;
                IsCollection = def.IsCollection;
                this.IdFn = idFn;
                MakeMembers = makeMembers;
            }

            /// <summary>
            /// Wrapping in Once keeps a member's children the same objects across reads of Members,
            /// so their cached ids persist.
            /// </summary>
            public static TxMember Create(LeafIdentity.IdFn<TxMember> idFn, TxMemberInfo def, RecordSet data,
                MakeMembersFn makeMembers)
            {
                return new TxMember(
                    idFn,
                    def,
                    data,
                    Once(makeMembers));
            }

            /// <summary>
            /// The header scope is evaluated over the member's own data. Child members are built in
            /// a context carrying the header's id, lazily, and memoized.
            /// </summary>
            public DataTree<Aggregate>.TablixMember MakeMember(RegionContext ctx)
            {
                var headerScope = Header == null
                    ? null
                    : Header(ctx.MakeContext(Data, ctx.ScopeId));
                var childCtx = ctx.MakeContext(headerScope?.Id);
                return new DataTree<Aggregate>.TablixMember(
                    headerScope,
                    IsCollection,
                    Id,
                    () => MakeMembers(Data).Select(m => m.MakeMember(childCtx)).Memoize());

            }
        }

        /// <summary>
        /// Definition-level data shared by all members made from one TablixMember definition.
        /// </summary>
        private struct TxMemberInfo
        {
            public bool IsCollection;
            public int DefIndex;
            public ScopeFn HeaderFn;
        }

        private delegate DataTree<Aggregate>.Scope ScopeFn(RegionContext ctx);

        private delegate DataTree<Aggregate>.DataRegion RegionFn(RegionContext ctx);

    }
}
