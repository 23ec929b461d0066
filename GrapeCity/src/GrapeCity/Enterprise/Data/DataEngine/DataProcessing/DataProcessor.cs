/*
 * Compiles a report definition into a tree of delegates that build the aggregate tree when run
 * against query contexts. Each region kind gets a RegionFn and each content cell a ScopeFn; these
 * are built once up front and then invoked for each data context. Run first splits the report with
 * ReportProcessor2.Process. It then evaluates the aggregate part against a root context that
 * carries a lookup store, and hands the resulting aggregate tree to RegionCompiler.Generate to
 * build the result tree. Fresh scope ids come from one counter per DataProcessor instance, and
 * child regions, list groups and tablix members are built lazily when the tree is walked.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.DataEngine.Collections;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using static GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.Eval;
using GrapeCity.Enterprise.Data.DataEngine.Extensions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using GrapeCity.Data.DataEngine.Functions2;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.Enterprise.Data.DataEngine.DataProcessing;

public class DataProcessor
{
    /// <summary>
    /// Pairs the aggregate tree with the result tree, each wrapped as a snapshot of its definition
    /// plus its root scope.
    /// </summary>
    public struct Result
    {
        public readonly DataTree<Aggregate>.Snapshot AggregateTree;
        public readonly DataTree<object>.Snapshot DataTree;

        public Result(DataTree<Aggregate>.Snapshot aggregateTree, DataTree<object>.Snapshot dataTree)
        {
            AggregateTree = aggregateTree;
            DataTree = dataTree;
        }
    }

    /// <summary>
    /// Shared empty argument list used when a top-level report context is made, as opposed to
    /// subreports, which pass evaluated parameters.
    /// </summary>
    private static DataParameter[] NoParameters = [];

    public static Result Run(Definitions.Report report, ReportContextFn makeContext,
        InteractiveState interactiveState = null)
    {
        if (report == null) throw new ArgumentNullException(nameof(report));

        // The report context supplies both the record sets and the expression context; both are
        // reused for the aggregate pass and the result pass below.
        var rc = makeContext(report, NoParameters);
        var result = ReportProcessor2.Process(report, rc.DataSets);
        var dataProcessor = new DataProcessor(makeContext);
        // Passing null as the data set means the report body compiles without an enclosing data
        // set.
        var aggregateFn = dataProcessor.MakeReportRegionFn(null, result.Aggregate);
        // The root context has no current data and no parent; the lookup store lets expressions
        // read other data sets by name, with each data set's own filters applied.
        var rootCtx = QueryContext.CreateInstance(
            new EvaluationContext2(rc.DataSets, CreateLookupStore(report, rc.DataSets, rc.ExpressionContext)),
            null, rc.ExpressionContext, null);
        // Only this call walks the data; RegionCompiler.Generate then reads from the aggregate
        // scope it returns.
        var aggregateScope = aggregateFn(rc, rootCtx);
        var dataRegion = RegionCompiler.Generate(result.Result, result.Aggregate, aggregateScope,
            interactiveState, rc.ExpressionContext, makeContext);

        return new Result(
            new DataTree<Aggregate>.Snapshot(result.Aggregate, aggregateScope.Scope),
            new DataTree<object>.Snapshot(result.Result, dataRegion.Scope));
    }

    /// <summary>
    /// Written from its callers (the rendering's DataTreeBuilder.RebuildResultTree, declared
    /// nowhere): the result tree built again from a stored aggregate tree under a new interactive
    /// state (sorting, slicers), as Run builds it after aggregation; the data is not fetched again.
    /// </summary>
    public static DataTree<object>.Snapshot Transform(DataTree<Aggregate>.Snapshot aggregateTree, Definitions.Report result,
        InteractiveState interactiveState, ReportContextFn makeContext)
    {
        var rc = makeContext(result, NoParameters);
        // The stored aggregate data is wrapped as a List with no group scopes, matching the shape
        // Run passes in from aggregateFn.
        var dataRegion = RegionCompiler.Generate(result, aggregateTree.Definition,
            new DataTree<Aggregate>.List(aggregateTree.Data, Array.Empty<DataTree<Aggregate>.Scope>()),
            interactiveState, rc.ExpressionContext, makeContext);
        return new DataTree<object>.Snapshot(result, dataRegion.Scope);
    }

    public static DataTree<object>.DataRegion Run(Definitions.Report report, Dictionary<string, IEnumerable<Record>> dataset)
        => Run(report, dataset, null);

    /// <summary>
    /// Builds the aggregate tree straight from in-memory records rather than through a
    /// ReportContextFn. No context factory is available here, so the processor gets null for it.
    /// </summary>
    internal static DataTree<object>.DataRegion Run(Definitions.Report report,
        IDictionary<string, IEnumerable<Record>> dataset, IExpressionContext ctx = null)
    {
        if (report == null) throw new ArgumentNullException(nameof(report));

        var result = ReportProcessor2.Process(report, null);
        var dataProcessor = new DataProcessor(null);
        var aggregateFn = dataProcessor.MakeSimpleRegionFn(null, result.Aggregate);

        // Each record sequence is wrapped once so every region reads the same RecordSet for a
        // given name.
        var data = dataset.ToDictionary(t => t.Key, t => new RecordSet(t.Value));
        var recordSetProvider = RecordSetProvider.Create(
            args => args.Parameters?.Length == 0 &&
                    data.TryGetValue(args.Name, out var ds)
                ? ds
                : null);
        var root = new EvaluationContext2(recordSetProvider,
            CreateLookupStore(report, recordSetProvider, ctx));
        // The first supplied record set becomes the root data, so an empty dataset dictionary
        // makes First throw InvalidOperationException.
        var aggregateScope = aggregateFn(QueryContext.CreateInstance(root, data.Values.First(), ctx, null));
        var dataRegion = RegionCompiler.Generate(result.Result, result.Aggregate, aggregateScope);
        return dataRegion;
    }

    private readonly ReportContextFn _makeContext;
    private readonly Func<int> _nextScopeId;

    /// <summary>
    /// Each instance owns its own counter, captured by the lambda, so the first id handed out is 1,
    /// the next 2, and so on, unless a generator is supplied.
    /// </summary>
    DataProcessor(ReportContextFn makeContext, Func<int> nextScopeId = null)
    {
        _makeContext = makeContext;
        var scopeId = 0;
        _nextScopeId = nextScopeId ?? (() => ++scopeId);
    }

    private static LookupStore2<ExpressionInfo> CreateLookupStore(Definitions.Report report,
        RecordSetProvider recordSetProvider, IExpressionContext expressionContext)
    {
        // For each requested name, the store opens a fresh context whose own lookup reads raw,
        // unfiltered record sets.
        return new(name =>
        {
            var ctx = QueryContext.CreateInstance(
                new EvaluationContext2(recordSetProvider, new LookupStore2<ExpressionInfo>(recordSetProvider.GetDataSet)),
                recordSetProvider.GetDataSet(name), expressionContext, null);
            // If the report declares a DataSet region with that name, its filters are applied to
            // the lookup result; otherwise the raw records are returned.
            var dataset = report.Content.Regions.OfType<Definitions.DataSet>().FirstOrDefault(ds => ds.Name == name);
            if (dataset == null) return ctx.Data;
            var datasetFilter = FilterBuilder.MakeRegionFilter(dataset, dataset, null);
            return FilterBuilder.Apply(ctx, datasetFilter).Data;
        });
    }

    /// <summary>
    /// Dispatches on the region's runtime type; any region that is not a List, Tablix, Subreport or
    /// DataSet is treated as a simple filtered scope.
    /// </summary>
    private RegionFn MakeRegionFn(Definitions.DataSet dataSet, Definitions.Region def, Definitions.DataSet parentDataSet)
    {
        switch (def)
        {
            case Definitions.List list:
                return MakeListFn(dataSet, list, parentDataSet);
            case Definitions.Tablix tablix:
                return MakeTablix(dataSet, tablix, parentDataSet);
            case Definitions.Subreport subreport:
                return MakeSubreportFn(dataSet, subreport);
            case Definitions.DataSet ds:
                return MakeDataSetFn(ds, dataSet);
            default:
                return MakeSimpleRegionFn(dataSet, def);
        }
    }

    private RegionFn MakeListFn(Definitions.DataSet dataSet, Definitions.List def, Definitions.DataSet parentDataSet = null)
    {
        var scopeFn = MakeScopeFn(dataSet, def.Content);
        //a scope for the groups
        var groupScopeFn = MakeScopeFn(dataSet, def.GroupContent);
        var listFilter = FilterBuilder.MakeRegionFilter(def, dataSet, parentDataSet);
        var sortFn = MakeSortFn(dataSet, def);

        // At run time the list filter is applied first, then grouping, group filtering and
        // sorting. Groups with no records are dropped. The surviving groups are merged back into
        // one context, so the list's own scope aggregates only over records that are still inside
        // some group.
        return list =>
        {
            var data = FilterBuilder.Apply(list, listFilter);
            var members = sortFn(data).Where(d => d.Data.Any());
            data = MergeContexts(members, data.Context, data.ExpressionContext);

            return new DataTree<Aggregate>.List(scopeFn(data),
                () =>
                {
                    // Group scopes are built only when the List's group accessor is first read.
                    IEnumerable<DataTree<Aggregate>.Scope> scopes = members.Select(member => groupScopeFn(member));
                    // With HandleEmptyGroups set and no group left, one group scope is built over
                    // the merged, empty data so the list still yields a row.
                    if (def.HandleEmptyGroups && !scopes.Any())
                        scopes = new[] { groupScopeFn(data) };
                    return scopes.Memoize();
                }, def.Name);
        };
    }

    private static Func<QueryContext, IEnumerable<QueryContext>> MakeSortFn(Definitions.DataSet dataSet, Definitions.List def)
    {
        var groupFn = GroupFactory.MakeFn(dataSet, def.Group, def.HandleEmptyGroups);
        var groupFilter = FilterBuilder.MakeGroupFilter(def.Group, def.GroupContent, dataSet);
        var sort = SortBuilder.MakeFn(def.Sort, def.GroupContent, dataSet);
        return ctx =>
        {
            // Groups are built from the incoming context and then filtered by the group filter.
            IEnumerable<QueryContext> group = groupFilter(groupFn(ctx));

            var lists = def.GroupContent.Regions.OfType<Definitions.List>().ToArray();
            // When the group content holds exactly one nested list that itself has regions, each
            // outer group's data is replaced by the merged output of that inner list's grouping
            // and sorting. Records dropped by inner group filters therefore also leave the outer
            // group. This recurses through further single nested lists.
            if (lists.Length == 1 && lists[0].GroupContent.Regions.Any())
                group = group.Select(d => MergeContexts(MakeSortFn(dataSet, lists[0])(d), ctx.Context, ctx.ExpressionContext)).ToArray();
            return sort(group);
        };
    }

    /// <summary>
    /// Concatenates the data of all given contexts into one RecordSet under the supplied evaluation
    /// and expression contexts; the new context has no parent.
    /// </summary>
    private static QueryContext MergeContexts(IEnumerable<QueryContext> contexts, EvaluationContext2 dataTreeContext,
        IExpressionContext expressionContext)
    {
        return QueryContext.CreateInstance(dataTreeContext, new RecordSet(contexts.SelectMany(ctx => ctx.Data)),
            expressionContext, null);
    }

    private RegionFn MakeSimpleRegionFn(Definitions.DataSet dataSet, Definitions.Region def)
    {
        var scopeFn = MakeScopeFn(dataSet, def.Content);
        var filter = FilterBuilder.MakeRegionFilter(def, dataSet, null);

        // Yields a single scope over the filtered data and never any group scopes.
        return data => new DataTree<Aggregate>.List(scopeFn(FilterBuilder.Apply(data, filter)),
            Array.Empty<DataTree<Aggregate>.Scope>(), def.Name);
    }

    private RegionFn MakeDataSetFn(Definitions.DataSet def, Definitions.DataSet parentDataSet)
    {
        var scopeFn = MakeScopeFn(def, def.Content, parentDataSet);

        // With empty content, scopeFn is EmptyScopeFn, which accepts a null context. No data set
        // is requested and no parameters are evaluated.
        if (def.Content.IsEmpty)
            return by => new DataTree<Aggregate>.List(scopeFn(default), Array.Empty<DataTree<Aggregate>.Scope>(), def.Name);

        var filter = FilterBuilder.MakeRegionFilter(def, def, null);
        // Parameter expressions compile against the enclosing data set because they are evaluated
        // on the parent's records.
        var cc = CompileContexts.MakeCompileContext(parentDataSet);

        var parameters = Array.ConvertAll(def.Parameters,
            p => new NamedEval<string, EvalFn>(p.Name, Eval.Compile(p.Value, cc)));

        return data =>
        {
            // Parameters are evaluated against the current parent context each time, so each
            // parent scope can request a different slice of the child data set.
            var parargs =
                Array.ConvertAll(parameters,
                    p => new DataParameter(p.Name, p.Eval(data).ToObject()));
            // The child data set is requested with the evaluated parameters, the current parent
            // records and the parent's name.
            var extendedData = data.Context.RecordSets.GetDataSet(def.Name, parargs, data.Data,
                parentDataSet?.Name);

            // The new context keeps the incoming context as its parent, so the parent's data
            // remains reachable from inside the child data set.
            var restorableData = QueryContext.CreateInstance(data.Context, extendedData, data.ExpressionContext, data);
            var result = new DataTree<Aggregate>.List(scopeFn(FilterBuilder.Apply(restorableData, filter)),
                Array.Empty<DataTree<Aggregate>.Scope>(), def.Name);
            return result;
        };
    }

    private Func<ReportContext, QueryContext, DataTree<Aggregate>.DataRegion> MakeReportRegionFn(
        Definitions.DataSet dataSet, Definitions.Report def)
    {
        var regionFn = MakeSimpleRegionFn(dataSet, def);

        return (rc, ctx) =>
        {
            // The lookup is taken from the caller's context, so a subreport shares the parent's
            // lookup store; with a null caller the lookup is null.
            var restorableCtx = QueryContext.CreateInstance(new EvaluationContext2(rc.DataSets,
                ctx?.Context?.Lookup), rc.DataSets.Data, rc.ExpressionContext, ctx);

            // The report-level filter comes from the first DataSet region in the report content
            // and is built again on every call. It is skipped when the context has no root data.
            if (rc.DataSets.Data != null)
            {
                var reportFilter = FilterBuilder.MakeRegionFilter(def.Content.Regions
                    .Where(region => region is Definitions.DataSet).FirstOrDefault(), null, null);

                restorableCtx = FilterBuilder.Apply(restorableCtx, reportFilter);
            }

            return regionFn(restorableCtx);
        };
    }

    private RegionFn MakeSubreportFn(Definitions.DataSet dataSet, Definitions.Subreport def)
    {
        var scopeFn = MakeScopeFn(dataSet, def.Content);
        var cc = CompileContexts.MakeCompileContext(dataSet);
        var parameters = Array.ConvertAll(def.Parameters,
            p => new NamedEval<string, EvalFn>(p.Name, Eval.Compile(p.Value, cc)));

        // A report name starting with "$" makes the subreport compile against the enclosing data
        // set; any other name compiles with none.
        var reportFn = MakeReportRegionFn(def.Report.Name.StartsWith("$") ? dataSet : null,
            def.Report);

        return exc =>
        {
            var parargs =
                Array.ConvertAll(parameters,
                    p => new DataParameter(p.Name, p.Eval(exc).ToObject()));
            // The outer scope is built before the try block so the subreport region still gets its
            // own scope when loading the subreport fails.
            var scope = scopeFn(exc);

            try
            {
                // The subreport gets its own context, made from its definition and the parameters
                // just evaluated.
                var subrc = _makeContext(def.Report, parargs);

                var embeddedScope = reportFn(subrc, exc);

                return new DataTree<Aggregate>.List(scope, new[] { embeddedScope.Scope }, (string) null);
            }
            catch (DataException)
            {
                throw;
            }
            catch (Exception)
            {
                return new DataTree<Aggregate>.List(scope, Array.Empty<DataTree<Aggregate>.Scope>(), (string) null);
            }
        };
    }

    private ScopeFn MakeScopeFn(Definitions.DataSet dataSet, Definitions.Content cell, Definitions.DataSet parentDataSet = null)
    {
        // Null or empty content still produces a scope with an id, just without aggregates or
        // child regions.
        if (cell == null || cell.IsEmpty) return EmptyScopeFn;
        var cc = CompileContexts.MakeCompileContext(dataSet);
        var fields = AggregateCompiler.MakeFn(cc, cell.Fields);
        // Child region functions are compiled once here, recursively, and shared by every scope
        // this function builds.
        var regions = Array.ConvertAll(cell.Regions, r => MakeRegionFn(dataSet, r, parentDataSet));

        return ctx =>
        {
            // A scope id already set on the context is reused; otherwise the instance counter
            // supplies a new one.
            var id = ctx.ScopeId ?? _nextScopeId();
            // Field aggregates are computed now. Child regions are built only when the scope's
            // region accessor is read, each under a context derived from this scope's id.
            return new DataTree<Aggregate>.Scope(fields(ctx),
                () => ArrayExtensions.ConvertArray(regions, ctx.MakeContext(id), (fn, context) => fn(context)),
                id);
        };
    }

    private DataTree<Aggregate>.Scope EmptyScopeFn(QueryContext ctx)
    {
        // Still consumes a counter value when the context has no scope id, so empty cells get
        // distinct ids too.
        return new DataTree<Aggregate>.Scope(null, ctx?.ScopeId ?? _nextScopeId());
    }

    private RegionFn MakeTablix(Definitions.DataSet dataSet, Definitions.Tablix tablix, Definitions.DataSet parentDataSet = null)
    {
        var cornerFn = MakeScopeFn(dataSet, tablix.Content);

        var tablixFilter = FilterBuilder.MakeRegionFilter(tablix, dataSet, parentDataSet);
        var sortFn = SortBuilder.MakeFn(tablix.Sorts, null, dataSet);

        // Row and column leaves are numbered separately; the numbers index tablix.Body, the row
        // number choosing a body row and the column number a cell in it.
        var colIdx = MakeIndexFn();
        var rowIdx = MakeIndexFn();
        var colFns = MakeMembers(dataSet, tablix.ColumnMembers, colIdx);
        var rowFns = MakeMembers(dataSet, tablix.RowMembers, rowIdx);

        var bodyFns = Array.ConvertAll(tablix.Body,
            row => Array.ConvertAll(row.Cells, cell => MakeScopeFn(dataSet, cell)));

        // The tablix counts as two-dimensional when any column member at any depth is grouped. In
        // that case a cell's data is the overlap of its row and column records.
        var is2D = tablix.ColumnMembers.Flatten(t => t.Members).Any(t => t.Group != null);

        return exc =>
        {
            exc = FilterBuilder.Apply(exc, tablixFilter);
            exc = SortBuilder.Apply(exc, sortFn);

            var cornerScope = cornerFn(exc);
            var rootCtx = exc.MakeContext(cornerScope.Id);

            // Declared before assignment because the leaf and id functions read these arrays
            // lazily, after the member trees below exist.
            TxMember[] columnMembers = null, rowMembers = null;
            var getColumnLeafs = LeafHelpers.GetLeafsFn(() => columnMembers,
                m => m.IsLeaf,
                m => m.Members, false);
            var getRowLeafs = LeafHelpers.GetLeafsFn(() => rowMembers, m => m.IsLeaf,
                m => m.Members, true);

            var colId = LeafHelpers.MakeIdFn(getColumnLeafs);
            var rowId = LeafHelpers.MakeIdFn(getRowLeafs);

            columnMembers = Array.ConvertAll(colFns, fn => fn(rootCtx, colId));
            rowMembers = Array.ConvertAll(rowFns, fn => fn(rootCtx, rowId));

            var columnsData = Array.ConvertAll(columnMembers, m => m.MakeMember(rootCtx));
            var rowsData = Array.ConvertAll(rowMembers, m => m.MakeMember(rootCtx));
            // Header scope ids of the leaf columns and rows, in leaf order, are paired with the
            // leaves in GetRows.
            var colScopes = LeafHelpers.GetLeafsFn(() => columnsData, m => m.Id >= 0,
                m => m.Members, false)().Select(m => m.Header.Id);
            var rowScopes = LeafHelpers.GetLeafsFn(() => rowsData, m => m.Id >= 0,
                m => m.Members, true)().Select(m => m.Header.Id);
            var rootScopeId = cornerScope.Id;

            // A cell reuses the scope id of one axis when the other axis's leaf header has the
            // corner's id. For example, with corner id 1, a row header id of 1 and a column header
            // id of 5, the cell gets id 5. When neither axis has the corner's id, null makes the
            // cell scope draw a new id.
            int? GetScopeId(int rowScopeId, int colScopeId)
            {
                if (rowScopeId == rootScopeId) return colScopeId;
                if (colScopeId == rootScopeId) return rowScopeId;
                return null;
            }

            // Rows and cells are produced lazily, one body cell per pair of row leaf and column
            // leaf.
            IEnumerable<DataTree<Aggregate>.TablixRow> GetRows()
            {
                var columns = getColumnLeafs()
                    .ZipEx(colScopes, (m, c) => new { Member = m, ScopeId = c }).ToArray();

                return from rowLeaf in getRowLeafs().ZipEx(rowScopes, (m, c) => new { Member = m, ScopeId = c })
                    let rowMember = rowLeaf.Member
                    let rowMemberData = is2D ? rowMember.Data : null
                    let cells = from column in columns
                        let columnMember = column.Member
                        let row = bodyFns[rowMember.DefIndex]
                        let cellFn = row[columnMember.DefIndex]
                        let data = is2D ? MakeCellData(rowMemberData, columnMember.Data) : rowMember.Data
                        let cell = cellFn(exc.MakeContext(data, GetScopeId(rowLeaf.ScopeId, column.ScopeId)))
                        select cell
                    select new DataTree<Aggregate>.TablixRow(cells.ToArray());
            }

            return new DataTree<Aggregate>.Tablix(cornerScope, columnsData, rowsData, GetRows, tablix.Name);
        };
    }

    /// <summary>
    /// Keeps the records that appear in both sets, matched by Record.Index. For example, row
    /// records with indexes 1, 2 and 3 and column records with indexes 2, 3 and 4 give records 2
    /// and 3.
    /// </summary>
    private static RecordSet MakeCellData(RecordSet rowMember, RecordSet colMember)
    {
        var rowItems = rowMember.Records.ToReadOnlyList();
        var colItems = colMember.Records.ToReadOnlyList();
        return new RecordSet(
            rowItems
                .Intersect(colItems, (Record t) => t.Index)
                .Select((Record p) => p)
                .ToArray());
    }

    private static IndexFn<Definitions.TablixMember> MakeIndexFn()
    {
        var index = 0;
        // Leaves take consecutive indexes starting at 0 in call order; every non-leaf gets -1.
        // MakeMember numbers children before their parent, but only leaves consume an index.
        return (member) => member.IsLeaf() ? index++ : -1;
    }

    private struct TxMemberInfo
    {
        public int DefIndex;
        public bool IsCollection;
        public ScopeFn HeaderFn;
    }

    private MemberFn[] MakeMembers(Definitions.DataSet dataSet, Definitions.TablixMember[] members,
        IndexFn<Definitions.TablixMember> idx)
    {
        return Array.ConvertAll(members, m => MakeMember(dataSet, m, idx));
    }

    private MemberFn MakeMember(Definitions.DataSet dataSet, Definitions.TablixMember def, IndexFn<Definitions.TablixMember> idx)
    {
        var isDynamic = def.Group != null;
        // Member groups never keep empty groups, unlike list groups.
        var groupFn = GroupFactory.MakeFn(dataSet, def.Group, false);
        var filter = FilterBuilder.MakeGroupFilter(def.Group, def.Header, dataSet);
        var sort = SortBuilder.MakeFn(def.Sort, def.Header, dataSet);
        var childFns = MakeMembers(dataSet, def.Members, idx);
        var memberDef = new TxMemberInfo
        {
            DefIndex = idx(def),
            HeaderFn = MakeScopeFn(dataSet, def.Header)
        };
        // Describes the container for a grouped member: it has no header and no body index, and
        // its children are the group instances.
        var collectionDef = new TxMemberInfo
        {
            DefIndex = -1,
            IsCollection = true,
        };

        return (ctx, idFn) =>
        {
            // A grouped member yields one collection whose children are the filtered, sorted
            // groups. Each group gets the member's body index and its own records, and its
            // children are built from a context holding that group's data.
            if (isDynamic)
            {
                return TxMember.Create(null, collectionDef, null, data =>
                    sort(filter(groupFn(ctx))).Select(member =>
                        TxMember.Create(idFn, memberDef, member.Data,
                            d => childFns.Select(fn => fn(ctx.MakeContext(d, null), idFn)))));
            }

            // A static member sorts the current context when sorts are defined and becomes one
            // member over that data.
            if (def.Sort != null && def.Sort.Any())
                ctx = SortBuilder.Apply(ctx, sort);

            return TxMember.Create(idFn, memberDef, ctx.Data, d => childFns.Select(fn => fn(ctx, idFn)));
        };
    }

    private delegate int IndexFn<T>(T member);
    private delegate DataTree<Aggregate>.DataRegion RegionFn(QueryContext ctx);
    private delegate TxMember MemberFn(QueryContext ctx, LeafHelpers.MemberIdFn<TxMember> idFn);

    private delegate DataTree<Aggregate>.Scope ScopeFn(QueryContext ctx);

    private delegate IEnumerable<TxMember> MakeMembersFn(RecordSet data);

    /// <summary>
    /// Intermediate tablix member. It holds a member's records, body index and header function, and
    /// builds its child members once on demand.
    /// </summary>
    private sealed class TxMember
    {
        public readonly RecordSet Data;
        public readonly int DefIndex;
        public readonly bool IsCollection;
        public readonly ScopeFn Header;
        public readonly MakeMembersFn MakeMembers;
        public readonly LeafHelpers.MemberIdFn<TxMember> IdFn;

        /// <summary>
        /// -1 means no id has been assigned yet; the id is requested from IdFn on the first read
        /// and then cached.
        /// </summary>
        private int _id = -1;

        private TxMember(
            LeafHelpers.MemberIdFn<TxMember> idFn,
            TxMemberInfo def,
            RecordSet data,
            MakeMembersFn makeMembers
        )

        {
            Data = data;
            DefIndex = def.DefIndex;
            Header = def.HeaderFn;
            IsCollection = def.IsCollection;
            IdFn = idFn;
            MakeMembers = makeMembers;
        }

        /// <summary>
        /// Collections and members with a negative body index are not leaves and always report Id
        /// -1.
        /// </summary>
        public bool IsLeaf => !IsCollection && DefIndex >= 0;

        public int Id
        {
            get
            {
                if (!IsLeaf) return -1;
                if (_id < 0) _id = IdFn(this);
                return _id;
            }
        }

        public IEnumerable<TxMember> Members => MakeMembers(Data);

        public static TxMember Create(LeafHelpers.MemberIdFn<TxMember> idFn, TxMemberInfo def, RecordSet data,
            MakeMembersFn makeMembers) =>
            new TxMember(idFn, def, data, Once(makeMembers));

        /// <summary>
        /// The header scope is built over the member's own records with the context's scope id.
        /// Children are built under the header's id, or under null when there is no header.
        /// </summary>
        public DataTree<Aggregate>.TablixMember MakeMember(QueryContext ctx)
        {
            var header = Header?.Invoke(ctx.MakeContext(Data, ctx.ScopeId));
            var childCtx = ctx.MakeContext(header?.Id);

            return new DataTree<Aggregate>.TablixMember(header, IsCollection, Id,
                () => Members.Select(m => m.MakeMember(childCtx)).Memoize());
        }
    }

    /// <summary>
    /// Caches the first result and drops the original function. Later calls ignore their argument
    /// and return the first call's members.
    /// </summary>
    private static MakeMembersFn Once(MakeMembersFn fn)
    {
        IEnumerable<TxMember> result = null;
        return d =>
        {
            if (result == null)
            {
                result = fn(d).Memoize();
                fn = null;
            }

            return result;
        };
    }
}
