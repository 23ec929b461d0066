/*
 * Converts an aggregated data tree (DataTree<Aggregate>) into an evaluated tree (DataTree<object>)
 * in two phases: report region definitions are first compiled into delegates, and those delegates
 * are then invoked on chains of EvalScope objects built over the aggregated data. Compilation
 * walks lists, tablixes, subreports and other regions recursively. While it does so, it records in
 * a chain of CompileContext2 objects which aggregate indexes feed running values. At evaluation
 * time each EvalScope links to its Parent and to its Previous sibling, so a running aggregate can
 * be carried from sibling to sibling, while PathResolver looks up earlier scopes for path-based
 * expressions. List items, tablix rows and member children are produced lazily through delegates
 * and Memoize, so the order in which consumers enumerate them decides the order in which scopes
 * are created.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.DataEngine.Extensions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.Data.DataEngine.Functions2
{
	using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
    using GrapeCity.Enterprise.Data.DataEngine.Collections;

    internal sealed partial class RegionCompiler
    {
        /// <summary>
        /// Interactive sort state read by ListItemsBuilder.GetItems and
        /// TablixMemberBuildState.BuildChildMembers. When it is null, no interactive sort keys are
        /// computed, and groups and members keep the order in which the aggregated tree and the
        /// levelFn produce them.
        /// </summary>
        private readonly InteractiveSortState interactiveSort;
        /// <summary>
        /// Factory invoked only in SubreportCompileState.BuildSubreport, and only when the
        /// subreport's data region has at least one group. It receives the subreport's report and
        /// its bound parameters, and the ExpressionContext of the returned context becomes the App
        /// of the subreport's root scope.
        /// </summary>
        private readonly ReportContextFn makeContext;

        /// <summary>
        /// Walks from the given scope through its Parent chain, maps each scope to its Region and
        /// returns the first region that is a Tablix. Member and group scopes have a null Region
        /// and are dropped by OfType, so the result is the nearest enclosing tablix region, or null
        /// when no tablix region is found.
        /// </summary>
        private static DataTree<Aggregate>.Tablix FindTablix(RegionCompiler.EvalScope scope)
        {
            // Each `??` here builds its delegate once, stores it in a static DelegateCache field
            // and reuses it on later calls, so repeated lookups do not allocate new delegates.
            return IterateExtensions.Iterate<RegionCompiler.EvalScope>(scope, RegionCompiler.DelegateCache.parentSelector ?? (RegionCompiler.DelegateCache.parentSelector = new Func<RegionCompiler.EvalScope, RegionCompiler.EvalScope>(RegionCompiler.DelegateCache.Instance15.ParentOf)))
                .Select<RegionCompiler.EvalScope, DataTree<Aggregate>.DataRegion>(RegionCompiler.DelegateCache.regionSelector ?? (RegionCompiler.DelegateCache.regionSelector = new Func<RegionCompiler.EvalScope, DataTree<Aggregate>.DataRegion>(RegionCompiler.DelegateCache.Instance15.RegionOf)))
                .OfType<DataTree<Aggregate>.Tablix>()
                .FirstOrDefault<DataTree<Aggregate>.Tablix>();
        }

        /// <summary>
        /// Private: instances are created only by the two Generate overloads, and each instance
        /// lives for one compile-and-evaluate pass.
        /// </summary>
        private RegionCompiler(
            InteractiveSortState interactiveSort,
            ReportContextFn makeContext)
        {
            this.interactiveSort = interactiveSort;
            this.makeContext = makeContext;
        }

        /// <summary>
        /// Compiles the root region against a fresh root CompileContext2 and immediately runs the
        /// result on a root EvalScope built over tree, with no parent, no previous sibling and no
        /// slicers. CompileRegion runs before the scope argument is built, so
        /// compileContext.RunningValues already holds every root-level running-value index
        /// collected during compilation, and the root scope can seed those running values from its
        /// own aggregates.
        /// </summary>
        public static DataTree<object>.DataRegion Generate(
            Report report,
            Report original,
            DataTree<Aggregate>.DataRegion tree,
            InteractiveSortState interactiveSort = null,
            IExpressionContext ctx = null,
            ReportContextFn makeContext = null)
        {
            RegionCompiler compiler = new RegionCompiler(interactiveSort, makeContext);
            // A context with no parent keeps Row and Column at their default of 0 and has a null
            // Tablix.
            RegionCompiler.CompileContext2 compileContext = new RegionCompiler.CompileContext2((RegionCompiler.CompileContext2)null);
            // The instance method Invoke is called on the delegate returned by CompileRegion, so
            // the whole output tree hangs off this single call. Nested regions, list items and
            // tablix rows are still built later, through the lazy delegates that the result holds.
            return compiler.CompileRegion(compileContext, report, original).Invoke(RegionCompiler.EvalScope.CreateInstance(tree, (RegionCompiler.EvalScope)null, (RegionCompiler.EvalScope)null, ctx, (HashSet<int>)null, (Dictionary<string, Variant>)null, compileContext.RunningValues));
        }

        /// <summary>
        /// Same pipeline as the other overload, but the sort state and the slicers come from an
        /// InteractiveState. A null interactiveState means no interactive sort and no slicers.
        /// Slicers are attached only to the root scope; every descendant EvalScope inherits the
        /// same dictionary through its parent in the EvalScope constructor.
        /// </summary>
        public static DataTree<object>.DataRegion Generate(
            Report report,
            Report original,
            DataTree<Aggregate>.DataRegion tree,
            InteractiveState interactiveState,
            IExpressionContext ctx = null,
            ReportContextFn makeContext = null)
        {
            // The null-conditional operator passes a null sort state when interactiveState is
            // null.
            RegionCompiler compiler = new RegionCompiler(interactiveState?.Sorting, makeContext);
            RegionCompiler.CompileContext2 compileContext = new RegionCompiler.CompileContext2((RegionCompiler.CompileContext2)null);
            RegionCompiler.RegionFn2 regionFn = compiler.CompileRegion(compileContext, report, original);
            Dictionary<string, Variant> dictionary;
            if (interactiveState == null)
            {
                dictionary = (Dictionary<string, Variant>)null;
            }
            else
            {
                SlicerState[] slicers = interactiveState.Slicers;
                // Builds a map from slicer.Key.Name to slicer.Value. Enumerable.ToDictionary
                // throws ArgumentException if two slicers share a name, and a null Slicers array
                // gives no dictionary, so GetSlicer then returns Variant.Null for every name.
                dictionary = slicers != null ? slicers.ToDictionary<SlicerState, string, Variant>(RegionCompiler.DelegateCache.slicerKeySelector ?? (RegionCompiler.DelegateCache.slicerKeySelector = new Func<SlicerState, string>(RegionCompiler.DelegateCache.Instance15.SlicerKeyName)), RegionCompiler.DelegateCache.slicerValueSelector ?? (RegionCompiler.DelegateCache.slicerValueSelector = new Func<SlicerState, Variant>(RegionCompiler.DelegateCache.Instance15.SlicerValue))) : (Dictionary<string, Variant>)null;
            }
            Dictionary<string, Variant> slicers1 = dictionary;
            // The slicer map is handed to the root EvalScope only, and child scopes pick it up
            // from their parent.
            return regionFn.Invoke(RegionCompiler.EvalScope.CreateInstance(tree, (RegionCompiler.EvalScope)null, (RegionCompiler.EvalScope)null, ctx, (HashSet<int>)null, slicers1, compileContext.RunningValues));
        }

        /// <summary>
        /// Dispatches on the runtime type of def. The original is cast to the same type, so def and
        /// original must be the same region kind, or the cast throws InvalidCastException. Any
        /// region that is not a List, Tablix or Subreport falls through to CompileDefault, which
        /// produces a list with content and no items.
        /// </summary>
        private RegionCompiler.RegionFn2 CompileRegion(
            RegionCompiler.CompileContext2 context,
            Region def,
            Region original)
        {
            switch (def)
            {
                case List list:
                    return this.CompileList(context, list, (List)original);
                case Tablix tablix:
                    return this.CompileTablix(context, tablix, (Tablix)original);
                case Subreport subreport:
                    return this.CompileSubreport(context, subreport, (Subreport)original);
                default:
                    return this.CompileDefault(context, def, original);
            }
        }

        /// <summary>
        /// Compiles a list in two context levels. The region-level content and the filter and sort
        /// use the caller's context, while the group content gets a child CompileContext2. Running
        /// values met in item expressions are therefore recorded on that child, which GetItems
        /// later passes to EnumerateItems as the running-value source for every item scope. All
        /// compiled pieces are stored in ListCompileState, whose BuildList becomes the region
        /// delegate.
        /// </summary>
        private RegionCompiler.RegionFn2 CompileList(RegionCompiler.CompileContext2 context, List def, List original)
        {
            RegionCompiler.ListCompileState state = new RegionCompiler.ListCompileState();
            state.owner = this;
            state.original = original;
            state.def = def;
            // Compiles the list-level content, which is evaluated once per list instance, not once
            // per group.
            state.scopeFn = this.CompileScope(context, state.def.Content, state.original.Content, (List<RegionCompiler.CellAggregateKey>)null);
            // A separate child context for the items keeps their running-value index sets apart
            // from those of the enclosing scope.
            state.itemCompileContext = new RegionCompiler.CompileContext2(context);
            state.itemFn = this.CompileScope(state.itemCompileContext, state.def.GroupContent, state.original.GroupContent, (List<RegionCompiler.CellAggregateKey>)null);
            // A list counts as a detail list when it has a group with no group expressions. For
            // detail lists, GetItems applies only interactive sort keys with no scope name,
            // instead of keys named after the group.
            state.isDetail = state.def.Group != null && state.def.Group.GroupExpressions.Length == 0;
            state.filterFn = this.CompileFilter(context, state.def.Group);
            state.sortFn = this.CompileSort(context, state.def.Sort);
            // GroupLevels.MakeFn builds the level function for the group. GetItems checks the
            // result for null before using it, and levels are computed only when it is present.
            state.levelFn = GroupLevels.MakeFn<DataTree<Aggregate>.Scope>(state.def.Group);
            return new RegionCompiler.RegionFn2(state.BuildList);
        }

        /// <summary>
        /// Lazily yields one EvalScope per aggregated group. Each scope's Previous is the scope
        /// yielded before it, its member index is its position and its level comes from levels, or
        /// 0 when levels is null. Because the Previous links are set here, before GetItems applies
        /// filterFn and sortFn, running values accumulate over the groups in the order this method
        /// sees them. Enumerating twice creates a new set of scopes.
        /// </summary>
        private static IEnumerable<RegionCompiler.EvalScope> EnumerateItems(
            RegionCompiler.EvalScope parent,
            IReadOnlyList<DataTree<Aggregate>.Scope> items,
            int[] levels,
            RegionCompiler.CompileContext2 runningSource)
        {
            RegionCompiler.ScopeSequence sequence = new RegionCompiler.ScopeSequence();
            sequence.items = items;
            sequence.levels = levels;
            RegionCompiler.EvalScope previous = null;
            int index = 0;
            foreach (DataTree<Aggregate>.Scope scope in sequence.items)
            {
                // levels must be at least as long as items when it is given; index i of levels
                // belongs to item i.
                int level = sequence.levels != null ? sequence.levels[index] : 0;
                // CreateMember uses the item context's ScopeRunningValues and RunningValues. The
                // first item seeds its running values from its own aggregates, and each later item
                // combines them with the running values of its previous sibling.
                RegionCompiler.EvalScope current = RegionCompiler.EvalScope.CreateMember(scope, parent, previous, runningSource.ScopeRunningValues, index, level, runningSource.RunningValues);
                if (sequence.levels != null)
                {
                    // Only hierarchical (leveled) lists get a descendant accessor, which
                    // GetAggregate uses for recursive aggregates. The cursor captures the shared
                    // sequence and this item's position.
                    RegionCompiler.ScopeSequenceCursor cursor = new RegionCompiler.ScopeSequenceCursor();
                    cursor.sequence = sequence;
                    cursor.index = index;
                    current.GetDescendants = new Func<IEnumerable<DataTree<Aggregate>.Scope>>(cursor.GetScopes);
                }
                yield return current;
                previous = current;
                ++index;
            }
        }

        /// <summary>
        /// Yields the items that follow start while their level is strictly deeper than the level
        /// at start, and stops at the first item at the same or a shallower level. For example,
        /// with levels [0,1,2,1,0], start 0 yields items 1, 2 and 3, and start 1 yields only item
        /// 2.
        /// </summary>
        private static IEnumerable<DataTree<Aggregate>.Scope> EnumerateDescendants(
            IReadOnlyList<DataTree<Aggregate>.Scope> items,
            int[] levels,
            int start)
        {
            int level = levels[start];
            for (int index = start + 1; index < items.Count; ++index)
            {
                if (levels[index] <= level)
                    yield break;
                yield return items[index];
            }
        }

        /// <summary>
        /// Compiles the subreport's own content in the current context, and its embedded report in
        /// a new child context. Running values inside the embedded report are therefore kept apart
        /// from those of the host scope.
        /// </summary>
        private RegionCompiler.RegionFn2 CompileSubreport(RegionCompiler.CompileContext2 context, Subreport def, Subreport original)
        {
            RegionCompiler.SubreportCompileState state = new RegionCompiler.SubreportCompileState();
            state.def = def;
            state.owner = this;
            // original.Content is passed straight from the typed original, while def.Content is
            // read through the state object.
            state.scopeFn = this.CompileScope(context, state.def.Content, original.Content, (List<RegionCompiler.CellAggregateKey>)null);
            state.reportFn = this.CompileRegion(new RegionCompiler.CompileContext2(context), state.def.Report, original.Report);
            return new RegionCompiler.RegionFn2(state.BuildSubreport);
        }

        /// <summary>
        /// Fallback for region kinds with no data-driven items: only the content is evaluated, and
        /// EmptyListBuilder wraps it in a List with an empty item array.
        /// </summary>
        private RegionCompiler.RegionFn2 CompileDefault(RegionCompiler.CompileContext2 context, Region def, Region original)
        {
            return new RegionCompiler.RegionFn2(new RegionCompiler.EmptyListBuilder()
            {
                scopeFn = this.CompileScope(context, def.Content, original.Content, (List<RegionCompiler.CellAggregateKey>)null)
            }.BuildRegion);
        }

        /// <summary>
        /// Returns a shared no-op filter when there is no group or the group has no filters.
        /// Otherwise FilterBuilder.Make receives the filters together with a callback that compiles
        /// their expression arrays through CompileValues in this context, so running-value calls
        /// inside filter expressions are recorded like any other content.
        /// </summary>
        private RowFilterFn<RegionCompiler.EvalScope> CompileFilter(RegionCompiler.CompileContext2 context, Group group)
        {
            RegionCompiler.ExpressionFnFactory factory = new RegionCompiler.ExpressionFnFactory();
            factory.owner = this;
            factory.compileContext = context;
            if (group == null || group.Filters.Length == 0)
                return RegionCompiler.EmptyFnCache.emptyFilter ?? (RegionCompiler.EmptyFnCache.emptyFilter = new RowFilterFn<RegionCompiler.EvalScope>(FilterBuilder.Empty<RegionCompiler.EvalScope>));
            return FilterBuilder.Make<RegionCompiler.EvalScope>(group.Filters, new Func<ExpressionInfo[], FilterBuilder.EvalFn<RegionCompiler.EvalScope>>(factory.CompileFilterFn), null);
        }

        /// <summary>
        /// Returns a shared no-op sort when sorts is null or empty. Otherwise every sort expression
        /// is compiled into one evaluator that returns one Variant per sort, in the same order as
        /// sorts, and SortBuilder.MakeFn receives that evaluator together with the sorts list.
        /// </summary>
        private SortFn<RegionCompiler.EvalScope> CompileSort(RegionCompiler.CompileContext2 context, Sort[] sorts)
        {
            if (sorts == null || sorts.Length == 0)
                return RegionCompiler.EmptyFnCache.emptySort ?? (RegionCompiler.EmptyFnCache.emptySort = new SortFn<RegionCompiler.EvalScope>(FilterBuilder.Empty<RegionCompiler.EvalScope>));
            // The sort expressions are projected in array order, so position i of the evaluated
            // Variant array belongs to sorts[i].
            FilterBuilder.EvalFn<RegionCompiler.EvalScope> evalFn = this.CompileValues(context, ((IEnumerable<Sort>)sorts).Select<Sort, ExpressionInfo>(RegionCompiler.DelegateCache.sortExpressionSelector ?? (RegionCompiler.DelegateCache.sortExpressionSelector = new Func<Sort, ExpressionInfo>(RegionCompiler.DelegateCache.Instance15.SortExpression))));
            return SortBuilder.MakeFn<RegionCompiler.EvalScope>((IList<Sort>)sorts, evalFn);
        }

        /// <summary>
        /// Wraps an arbitrary list of expressions in a temporary Content, passing null as its
        /// second argument, and compiles it as a scope. This makes filter and sort expressions go
        /// through the same field compilation and running-value collection as normal content. The
        /// same Content serves as both definition and original.
        /// </summary>
        private FilterBuilder.EvalFn<RegionCompiler.EvalScope> CompileValues(RegionCompiler.CompileContext2 context, IEnumerable<ExpressionInfo> expressions)
        {
            RegionCompiler.ValueListBuilder builder = new RegionCompiler.ValueListBuilder();
            Content content = new Content(expressions, null);
            // No cell running-value list is passed, so GetCellRunningValue calls in filter or sort
            // expressions are walked into rather than recorded.
            builder.scopeFn = this.CompileScope(context, content, content, (List<RegionCompiler.CellAggregateKey>)null);
            return new FilterBuilder.EvalFn<RegionCompiler.EvalScope>(builder.EvaluateValues);
        }

        /// <summary>
        /// Compiles one Content into a ScopeFn2. A null or empty definition returns a shared
        /// delegate that yields a Scope with null values and the source scope's Id. Otherwise each
        /// field is compiled through CompileExpression, which also records running-value indexes,
        /// and each nested region is paired positionally with its original and compiled in its own
        /// child context. cellRunningValues is non-null only when CompileCell compiles a tablix
        /// body cell.
        /// </summary>
        private RegionCompiler.ScopeFn2 CompileScope(
            RegionCompiler.CompileContext2 context,
            Content def,
            Content original,
            List<RegionCompiler.CellAggregateKey> cellRunningValues = null)
        {
            RegionCompiler.ScopeCompileState state = new RegionCompiler.ScopeCompileState();
            state.compileContext = context;
            state.cellRunningValues = cellRunningValues;
            state.owner = this;
            if (def == null || def.IsEmpty)
                return RegionCompiler.DelegateCache.emptyScopeFn ?? (RegionCompiler.DelegateCache.emptyScopeFn = new RegionCompiler.ScopeFn2(RegionCompiler.DelegateCache.Instance15.EmptyScope));
            // Fields come only from def, while original contributes only to the pairing of nested
            // regions.
            state.fieldFns = Array.ConvertAll<ExpressionInfo, Eval.EvalFn>(def.Fields, new Converter<ExpressionInfo, Eval.EvalFn>(state.CompileField));
            // ZipToArray pairs def.Regions[i] with original.Regions[i], so both arrays must line
            // up by position.
            state.regionFns = ArrayExtensions.ZipToArray<Region, Region, Func<RegionCompiler.EvalScope, DataTree<Aggregate>.DataRegion, DataTree<object>.DataRegion>>(def.Regions, original.Regions, new Func<Region, Region, Func<RegionCompiler.EvalScope, DataTree<Aggregate>.DataRegion, DataTree<object>.DataRegion>>(state.CompileRegionFn));
            return new RegionCompiler.ScopeFn2(state.BuildScope);
        }

        /// <summary>
        /// Records running-value usage before compiling. The expression is then compiled with a
        /// null Eval.CompileContext, and the resulting delegate reads aggregates through the
        /// EvalScope passed at call time.
        /// </summary>
        private static Eval.EvalFn CompileExpression(
            RegionCompiler.CompileContext2 context,
            ExpressionInfo expression,
            IList<RegionCompiler.CellAggregateKey> cellRunningValues)
        {
            RegionCompiler.CollectRunningValues(context, expression, cellRunningValues);
            return Eval.Compile(expression, (Eval.CompileContext)null);
        }

        /// <summary>
        /// Recursively scans an expression tree for unqualified GetRunningValue and
        /// GetCellRunningValue calls and registers their aggregate indexes on the compile-context
        /// chain, so that scopes can seed and accumulate those aggregates at evaluation time.
        /// Function calls, compound expressions (both sides) and intrinsic casts are walked, and
        /// the three type checks are independent. The arguments of a matched running-value call are
        /// not walked further. Every index argument must evaluate to a constant that converts to
        /// Int32.
        /// </summary>
        private static void CollectRunningValues(
            RegionCompiler.CompileContext2 context,
            ExpressionInfo expression,
            IList<RegionCompiler.CellAggregateKey> cellRunningValues)
        {
            if ((ExpressionInfo)null == expression)
                return;
            FunctionExpressionInfo functionExpressionInfo = expression as FunctionExpressionInfo;
            if ((ExpressionInfo)functionExpressionInfo != (ExpressionInfo)null)
            {
                // Matching is by method name with no qualifier, so a qualified call with the same
                // name is treated as an ordinary function and only walked into.
                if (functionExpressionInfo.Qualifier == (ExpressionInfo)null && functionExpressionInfo.MethodName == "GetRunningValue")
                {
                    RegionCompiler.CompileContext2 current = context;
                    // The i-th argument belongs to the context i levels up. For
                    // GetRunningValue(3,5,7) in context C: C gets 3 in both RunningValues and
                    // ScopeRunningValues, C.Parent gets 5 in both, and C.Parent.Parent gets 7 in
                    // RunningValues only. The chain therefore needs one context for each argument.
                    int[] indexes = ((IEnumerable<ExpressionInfo>)functionExpressionInfo.Arguments).Select<ExpressionInfo, int>(RegionCompiler.DelegateCache.evalIndexSelector ?? (RegionCompiler.DelegateCache.evalIndexSelector = new Func<ExpressionInfo, int>(RegionCompiler.DelegateCache.Instance15.EvalIndex))).ToArray<int>();
                    for (int i = 0; i < indexes.Length; ++i)
                    {
                        int index = indexes[i];
                        current.RunningValues.Add(index);
                        // The last index is never added to ScopeRunningValues: at the outermost
                        // level it is only seeded and reset per scope, not carried across
                        // siblings. RunningValueHelper.GetRunningValue also never reads the last
                        // index.
                        if (i < indexes.Length - 1)
                            current.ScopeRunningValues.Add(index);
                        current = current.Parent;
                    }
                }
                else if (functionExpressionInfo.Qualifier == (ExpressionInfo)null && functionExpressionInfo.MethodName == "GetCellRunningValue" && cellRunningValues != null)
                {
                    // The first three arguments are the aggregate index, the row scope distance
                    // and the column scope distance, and the call must have at least three. The
                    // key also carries the cell's Row, Column and Name from the context, so the
                    // same call in two different cells produces distinct keys.
                    int[] arguments = Array.ConvertAll<ExpressionInfo, int>(functionExpressionInfo.Arguments, RegionCompiler.DelegateCache.indexConverter ?? (RegionCompiler.DelegateCache.indexConverter = new Converter<ExpressionInfo, int>(RegionCompiler.DelegateCache.Instance15.EvalIndexCell)));
                    cellRunningValues.Add(new RegionCompiler.CellAggregateKey(arguments[0], arguments[1], arguments[2], context.Row, context.Column, context.Name));
                    // Arguments from the fourth onward are aggregate indexes for the levels
                    // outside the tablix. For GetCellRunningValue(2,0,-1,9,4), the tablix's parent
                    // context gets 9 and the context above it gets 4, each in both sets, so the
                    // outer groups carry those aggregates across their siblings.
                    if (arguments.Length > 3 && context.Tablix != null)
                    {
                        RegionCompiler.CompileContext2 current = context.Tablix.Parent;
                        foreach (int index in ((IEnumerable<ExpressionInfo>)functionExpressionInfo.Arguments).Skip<ExpressionInfo>(3).Select<ExpressionInfo, int>(RegionCompiler.DelegateCache.valueIndexSelector ?? (RegionCompiler.DelegateCache.valueIndexSelector = new Func<ExpressionInfo, int>(RegionCompiler.DelegateCache.Instance15.EvalIndexScope))).ToArray<int>())
                        {
                            current.RunningValues.Add(index);
                            current.ScopeRunningValues.Add(index);
                            current = current.Parent;
                        }
                    }
                }
                else
                {
                    RegionCompiler.CollectRunningValues(context, functionExpressionInfo.Qualifier, cellRunningValues);
                    foreach (ExpressionInfo argument in functionExpressionInfo.Arguments)
                        RegionCompiler.CollectRunningValues(context, argument, cellRunningValues);
                }
            }
            CompoundExpressionInfo compoundExpressionInfo = expression as CompoundExpressionInfo;
            if ((ExpressionInfo)compoundExpressionInfo != (ExpressionInfo)null)
            {
                RegionCompiler.CollectRunningValues(context, compoundExpressionInfo.InfoLeft, cellRunningValues);
                RegionCompiler.CollectRunningValues(context, compoundExpressionInfo.InfoRight, cellRunningValues);
            }
            IntrinsicCastExpressionInfo castExpressionInfo = expression as IntrinsicCastExpressionInfo;
            if ((ExpressionInfo)castExpressionInfo != (ExpressionInfo)null)
                RegionCompiler.CollectRunningValues(context, castExpressionInfo.Value, cellRunningValues);
        }

        /// <summary>
        /// Compiles a tablix body cell. The list passed to CompileScope fills with one
        /// CellAggregateKey for each GetCellRunningValue call found in the cell. At evaluation time
        /// CellScopeBuilder updates the cell running values from that list before the fields run,
        /// and it casts the scope to TablixEvalScope, so cells must be evaluated on tablix scopes.
        /// </summary>
        private RegionCompiler.ScopeFn2 CompileCell(
            RegionCompiler.CompileContext2 context,
            Content def,
            Content original)
        {
            RegionCompiler.CellScopeBuilder builder = new RegionCompiler.CellScopeBuilder();
            builder.runningValues = new List<RegionCompiler.CellAggregateKey>();
            builder.scopeFn = this.CompileScope(context, def, original, builder.runningValues);
            return new RegionCompiler.ScopeFn2(builder.BuildScope);
        }

        /// <summary>
        /// Compiles a tablix. Column and row members get independent leaf counters, so each axis
        /// numbers its leaf definitions from 0 in pre-order: CompileMember takes the index before
        /// compiling children. For column members [A (leaf), B (children B1, B2)], A gets 0, B gets
        /// -1, B1 gets 1 and B2 gets 2. bodyFns is indexed by these numbers as [row leaf][column
        /// leaf], so the body rows and cells must follow the same leaf order.
        /// </summary>
        private RegionCompiler.RegionFn2 CompileTablix(RegionCompiler.CompileContext2 context, Tablix def, Tablix original)
        {
            RegionCompiler.TablixCompileState state = new RegionCompiler.TablixCompileState();
            state.owner = this;
            state.compileContext = context;
            state.def = def;
            RegionCompiler.MemberIndexFn getIndex1 = RegionCompiler.MakeIndexFn();
            RegionCompiler.MemberIndexFn getIndex2 = RegionCompiler.MakeIndexFn();
            // Content is compiled before the members, and the body cells last. All of them record
            // into the same context, or into children of it.
            state.scopeFn = this.CompileScope(state.compileContext, state.def.Content, original.Content, (List<RegionCompiler.CellAggregateKey>)null);
            state.columnFns = this.CompileMembers(state.compileContext, state.def.ColumnMembers, original.ColumnMembers, getIndex1);
            state.rowFns = this.CompileMembers(state.compileContext, state.def.RowMembers, original.RowMembers, getIndex2);
            // ZipEx passes the row position to CompileRow, and that position becomes the Row value
            // stored in every cell's compile context.
            state.bodyFns = ((IEnumerable<TablixRow>)state.def.Body).ZipEx<TablixRow, TablixRow, RegionCompiler.ScopeFn2[]>((IEnumerable<TablixRow>)original.Body, new Func<int, TablixRow, TablixRow, RegionCompiler.ScopeFn2[]>(state.CompileRow)).ToArray<RegionCompiler.ScopeFn2[]>();
            return new RegionCompiler.RegionFn2(state.BuildTablix);
        }

        /// <summary>
        /// Builds one output row for a row leaf node. The aggregated row is
        /// tablix.Body[row.AggregateId]. For each column leaf, in order, a TablixEvalScope is
        /// created over the matching aggregated cell, with the row context as Parent, the previous
        /// cell in the row as Previous and the column context as Column. The body function chosen
        /// by the two definition leaf indexes is then evaluated on it. Cells are evaluated eagerly,
        /// one per column leaf.
        /// </summary>
        private static DataTree<object>.TablixRow BuildTablixRow(
            DataTree<Aggregate>.Tablix tablix,
            RegionCompiler.MemberNode row,
            IList<RegionCompiler.MemberNode> columns,
            RegionCompiler.ScopeFn2[][] bodyFns)
        {
            DataTree<Aggregate>.TablixRow tablixRow = tablix.Body[row.AggregateId];
            DataTree<object>.Scope[] cells = new DataTree<object>.Scope[columns.Count];
            RegionCompiler.EvalScope previous = (RegionCompiler.EvalScope)null;
            for (int index = 0; index < cells.Length; ++index)
            {
                RegionCompiler.MemberNode column = columns[index];
                RegionCompiler.TablixEvalScope context = new RegionCompiler.TablixEvalScope(tablixRow.Cells[column.AggregateId], (RegionCompiler.EvalScope)row.Context, previous, column.Context);
                cells[index] = bodyFns[row.DefIndex][column.DefIndex].Invoke(context);
                // Chaining cells through Previous lets cell-level running values flow from left to
                // right within the row.
                previous = (RegionCompiler.EvalScope)context;
            }
            return new DataTree<object>.TablixRow(cells);
        }

        /// <summary>
        /// Wraps a member-list factory so that it runs at most once. LazyMemberSequence keeps the
        /// memoized result and then drops its reference to the factory.
        /// </summary>
        private static RegionCompiler.MemberListFn MemoizeMembers(RegionCompiler.MemberListFn fn)
        {
            return new RegionCompiler.MemberListFn(new RegionCompiler.LazyMemberSequence()
            {
                fn = fn,
                result = (IEnumerable<RegionCompiler.MemberNode>)null
            }.GetMembers);
        }

        /// <summary>
        /// Compiles sibling member definitions paired with their originals. MemberFnFactory gives
        /// each member a new child context of context, while all of them share the axis leaf
        /// counter getIndex, which keeps numbering across siblings and descendants.
        /// </summary>
        private RegionCompiler.MemberFn2[] CompileMembers(
            RegionCompiler.CompileContext2 context,
            TablixMember[] defs,
            TablixMember[] originals,
            RegionCompiler.MemberIndexFn getIndex)
        {
            RegionCompiler.MemberFnFactory factory = new RegionCompiler.MemberFnFactory();
            factory.owner = this;
            factory.compileContext = context;
            factory.idx = getIndex;
            return ArrayExtensions.ZipToArray<TablixMember, TablixMember, RegionCompiler.MemberFn2>(defs, originals, new Func<TablixMember, TablixMember, RegionCompiler.MemberFn2>(factory.CompileMember));
        }

        /// <summary>
        /// Compiles one tablix member. The leaf index is taken before the child members are
        /// compiled, which gives the pre-order numbering used by bodyFns. Filter, sort, header and
        /// children all compile against the member's context, and runningValues keeps a reference
        /// to that context's RunningValues set, so indexes added later by deeper compilation are
        /// still visible when members are built.
        /// </summary>
        private RegionCompiler.MemberFn2 CompileMember(
            RegionCompiler.CompileContext2 context,
            TablixMember def,
            TablixMember original,
            RegionCompiler.MemberIndexFn getIndex)
        {
            RegionCompiler.TablixMemberCompileState state = new RegionCompiler.TablixMemberCompileState();
            state.owner = this;
            state.original = original;
            state.def = def;
            state.defIndex = getIndex.Invoke(state.def);
            state.filterFn = this.CompileFilter(context, state.def.Group);
            state.sortFn = this.CompileSort(context, state.def.Sort);
            state.headerFn = this.CompileScope(context, state.def.Header, state.original.Header, (List<RegionCompiler.CellAggregateKey>)null);
            state.membersFn = this.CompileMembers(context, state.def.Members, state.original.Members, getIndex);
            state.levelFn = GroupLevels.MakeFn<DataTree<Aggregate>.TablixMember>(state.def.Group);
            // The detail flag is read from the original's group, unlike lists, which test the
            // definition's group expressions.
            state.isDetail = state.original.Group.IsDetail();
            state.runningValues = context.RunningValues;
            return new RegionCompiler.MemberFn2(state.BuildMemberNode);
        }

        /// <summary>
        /// The tablix counterpart of EnumerateItems: lazily yields one TablixEvalScope per
        /// aggregated member, each linked through Previous to the one before it, with its position
        /// as member index and its level from levels, or 0. runningSource lists the aggregate
        /// indexes that the first member seeds from its own values; later members combine with
        /// their predecessor in the TablixEvalScope constructor.
        /// </summary>
        private static IEnumerable<RegionCompiler.TablixEvalScope> EnumerateMembers(
            RegionCompiler.EvalScope parent,
            IReadOnlyList<DataTree<Aggregate>.TablixMember> members,
            int[] levels,
            HashSet<int> runningSource)
        {
            RegionCompiler.MemberSequence sequence = new RegionCompiler.MemberSequence();
            sequence.members = members;
            sequence.levels = levels;
            RegionCompiler.EvalScope previous = null;
            int index = 0;
            foreach (DataTree<Aggregate>.TablixMember member in sequence.members)
            {
                int level = sequence.levels != null ? sequence.levels[index] : 0;
                RegionCompiler.TablixEvalScope current = RegionCompiler.EvalScope.CreateTablixMember(member, parent, previous, index, level, runningSource);
                if (sequence.levels != null)
                {
                    RegionCompiler.MemberScopeCursor cursor = new RegionCompiler.MemberScopeCursor();
                    cursor.owner = sequence;
                    cursor.index = index;
                    current.GetDescendants = new Func<IEnumerable<DataTree<Aggregate>.Scope>>(cursor.GetScopes);
                }
                yield return current;
                previous = current;
                ++index;
            }
        }

        /// <summary>
        /// Same rule as EnumerateDescendants, but it yields each following member's Header scope
        /// while its level is deeper than the level at start.
        /// </summary>
        private static IEnumerable<DataTree<Aggregate>.Scope> EnumerateMemberDescendants(
            IReadOnlyList<DataTree<Aggregate>.TablixMember> members,
            int[] levels,
            int start)
        {
            int level = levels[start];
            for (int index = start + 1; index < members.Count; ++index)
            {
                if (levels[index] <= level)
                    yield break;
                yield return members[index].Header;
            }
        }

        /// <summary>
        /// Returns a new counter starting at 0 each time, so every axis of every tablix numbers its
        /// leaves independently.
        /// </summary>
        private static RegionCompiler.MemberIndexFn MakeIndexFn()
        {
            return new RegionCompiler.MemberIndexFn(new RegionCompiler.LeafIndexCounter()
            {
                index = 0
            }.NextLeafIndex);
        }

        /// <summary>
        /// Compile-time scope node that mirrors the nesting of regions, list items and tablix
        /// members. It collects, through CollectRunningValues, which aggregate indexes scopes at
        /// this level must seed (RunningValues) and which of those they must keep accumulating
        /// across siblings (ScopeRunningValues). Tablix, Name, Row and Column are set only on
        /// body-cell contexts and feed CellAggregateKey.
        /// </summary>
        private class CompileContext2
        {
            private RegionCompiler.CompileContext2 parent;
            /// <summary>
            /// The context of the tablix that owns a body cell. CollectRunningValues uses its
            /// Parent as the first outer level for the extra GetCellRunningValue indexes.
            /// </summary>
            private RegionCompiler.CompileContext2 tablix;
            private string name;
            private int row;
            private int column;
            /// <summary>
            /// Indexes whose running aggregate is combined with the previous sibling's value.
            /// Indexes missing from this set restart from each scope's own aggregate.
            /// </summary>
            public readonly HashSet<int> ScopeRunningValues = new HashSet<int>();
            /// <summary>
            /// Indexes that the first scope at this level seeds from its own aggregates, through
            /// EvalScope constructors and ScopeCompileState.BuildScope.
            /// </summary>
            public readonly HashSet<int> RunningValues = new HashSet<int>();

            public RegionCompiler.CompileContext2 Parent
            {
                get
                {
                    return this.parent;
                }
                private set
                {
                    this.parent = value;
                }
            }

            public RegionCompiler.CompileContext2 Tablix
            {
                get
                {
                    return this.tablix;
                }
                set
                {
                    this.tablix = value;
                }
            }

            public string Name
            {
                get
                {
                    return this.name;
                }
                set
                {
                    this.name = value;
                }
            }

            public int Row
            {
                get
                {
                    return this.row;
                }
                set
                {
                    this.row = value;
                }
            }

            public int Column
            {
                get
                {
                    return this.column;
                }
                set
                {
                    this.column = value;
                }
            }

            /// <summary>
            /// Only Row and Column are copied from the parent. Tablix and Name are left unset, so
            /// contexts nested inside a cell do not inherit them.
            /// </summary>
            public CompileContext2(RegionCompiler.CompileContext2 parent = null)
            {
                this.Parent = parent;
                if (parent == null)
                    return;
                this.Row = parent.Row;
                this.Column = parent.Column;
            }
        }

        /// <summary>
        /// Runtime evaluation context passed to compiled expressions. It wraps one aggregated Scope
        /// together with its Parent, its Previous sibling, an optional Region (set only on
        /// region-level scopes), the expression App, the slicers and a RunningValueStore.
        /// Expression callbacks such as GetAggregate, GetLevel, GetRunningValue and FindPrevious
        /// resolve their targets by walking this chain.
        /// </summary>
        private class EvalScope : HierarchyContext, Eval.IContext
        {
            private IExpressionContext app;
            public readonly RegionCompiler.EvalScope Parent;
            public readonly RegionCompiler.EvalScope Previous;
            /// <summary>
            /// Non-null only on scopes created for a data region, which FindOutermostTablix and
            /// FindPreviousScope use to recognise region boundaries.
            /// </summary>
            public DataTree<Aggregate>.DataRegion Region;
            public readonly DataTree<Aggregate>.Scope Scope;
            /// <summary>
            /// Position among siblings as set by EnumerateItems or EnumerateMembers. It stays -1
            /// for other scopes, and GetGroupIndex then returns Variant.Null.
            /// </summary>
            protected int memberIndex = -1;
            /// <summary>
            /// Every constructor replaces this default. The EmptyRunningValues singleton returns
            /// null dictionaries, so scopes built without running values cannot store any.
            /// </summary>
            public RegionCompiler.RunningValueStore RunningValues = (RegionCompiler.RunningValueStore)RegionCompiler.EmptyRunningValues.Instance;
            public int Level;
            /// <summary>
            /// Set only for leveled (recursive-hierarchy) items. It yields the scopes of descendant
            /// rows, which GetAggregate folds in when recursive is true.
            /// </summary>
            public Func<IEnumerable<DataTree<Aggregate>.Scope>> GetDescendants;
            public readonly Dictionary<string, Variant> Slicers;

            /// <summary>
            /// Creates a child scope for every group of every nested region, with this scope as
            /// parent and no previous sibling. Every nested region must be a List, because
            /// GetRegionChildren casts to it. Each read of the property builds a new memoized
            /// sequence; FindPreviousScope uses it to descend to last children.
            /// </summary>
            public IEnumerable<RegionCompiler.EvalScope> Children
            {
                get
                {
                    return ((IEnumerable<DataTree<Aggregate>.DataRegion>)this.Scope.Regions).SelectMany<DataTree<Aggregate>.DataRegion, RegionCompiler.EvalScope>(new Func<DataTree<Aggregate>.DataRegion, IEnumerable<RegionCompiler.EvalScope>>(GetRegionChildren)).Memoize();
                }
            }

            /// <summary>
            /// Always empty: these scopes expose only precomputed aggregates, never raw records.
            /// </summary>
            public RecordSet Data
            {
                get
                {
                    return RecordSet.Empty;
                }
            }

            public IExpressionContext App
            {
                get
                {
                    return this.app;
                }
                private set
                {
                    this.app = value;
                }
            }

            /// <summary>
            /// Base constructor used by all others. Slicers are inherited from the parent, and App
            /// falls back to the parent's App when no expression context is given, so the root's
            /// context reaches the whole tree unless a subreport root supplies its own.
            /// </summary>
            protected EvalScope(
                DataTree<Aggregate>.Scope scope,
                RegionCompiler.EvalScope parent,
                RegionCompiler.RunningValueStore runningValues,
                RegionCompiler.EvalScope previous = null,
                IExpressionContext expressionContext = null)
            {
                this.Scope = scope;
                this.Parent = parent;
                this.Previous = previous;
                this.Slicers = parent != null ? parent.Slicers : (Dictionary<string, Variant>)null;
                IExpressionContext context = expressionContext;
                if (expressionContext == null)
                {
                    RegionCompiler.EvalScope parentScope = parent;
                    context = parentScope != null ? parentScope.App : (IExpressionContext)null;
                }
                this.App = context;
                this.RunningValues = runningValues;
            }

            /// <summary>
            /// Picks a running-value store: with hasRunningValues, CreateCtx builds one that either
            /// starts empty (first sibling) or combines with the previous sibling; without it, the
            /// shared empty store is used. Group lookups in PathResolver and Children pass true
            /// with no index set, which gives an empty ScopedRunningValues.
            /// </summary>
            public EvalScope(
                DataTree<Aggregate>.Scope scope,
                RegionCompiler.EvalScope parent,
                RegionCompiler.EvalScope previous = null,
                IExpressionContext expressionContext = null,
                HashSet<int> scopeRunningValues = null,
                bool hasRunningValues = true)
              : this(scope, parent, hasRunningValues ? RegionCompiler.RunningValueHelper.CreateCtx(scopeRunningValues, previous, scope) : (RegionCompiler.RunningValueStore)RegionCompiler.EmptyRunningValues.Instance, previous, expressionContext)
            {
            }

            /// <summary>
            /// Region-level scope. Running values are enabled only when either index set is
            /// non-empty, so a region that uses none gets the empty store. Explicit slicers replace
            /// the inherited ones. The first region in a sibling chain seeds RunningValues with its
            /// own aggregate for each index in runningValues; when previous is set, the values
            /// already came from CreateCtx.
            /// </summary>
            private EvalScope(
                DataTree<Aggregate>.DataRegion region,
                RegionCompiler.EvalScope parent,
                RegionCompiler.EvalScope previous = null,
                IExpressionContext expressionContext = null,
                HashSet<int> scopeRunningValues = null,
                Dictionary<string, Variant> slicers = null,
                HashSet<int> runningValues = null)
              : this(region.Scope, parent, previous, expressionContext, scopeRunningValues, scopeRunningValues != null && scopeRunningValues.Count > 0 || runningValues != null && runningValues.Count > 0)
            {
                this.Region = region;
                if (slicers != null)
                    this.Slicers = slicers;
                if (previous != null || runningValues == null)
                    return;
                foreach (int index in runningValues)
                {
                    Aggregate aggregate = this.Scope.Values[index];
                    this.RunningValues.RunningValues.Add(index, aggregate);
                }
            }

            /// <summary>
            /// Factory for region scopes. A tablix region gets a TablixEvalScope, whose
            /// FullRunningValueStore also holds cell running values. That path does not receive the
            /// slicers argument, so a tablix scope takes its parent's slicers.
            /// </summary>
            public static RegionCompiler.EvalScope CreateInstance(
                DataTree<Aggregate>.DataRegion region,
                RegionCompiler.EvalScope parent,
                RegionCompiler.EvalScope previous = null,
                IExpressionContext expressionContext = null,
                HashSet<int> scopeRunningValues = null,
                Dictionary<string, Variant> slicers = null,
                HashSet<int> runningValues = null)
            {
                if (region is DataTree<Aggregate>.Tablix)
                    return (RegionCompiler.EvalScope)new RegionCompiler.TablixEvalScope(region, parent, previous, expressionContext, scopeRunningValues, runningValues);
                return new RegionCompiler.EvalScope(region, parent, previous, expressionContext, scopeRunningValues, slicers, runningValues);
            }

            /// <summary>
            /// Builds a list item scope that carries its sibling position and hierarchy level. Both
            /// index sets must be non-null because the private constructor reads their Count.
            /// </summary>
            public static RegionCompiler.EvalScope CreateMember(
                DataTree<Aggregate>.Scope scope,
                RegionCompiler.EvalScope parent,
                RegionCompiler.EvalScope previous,
                HashSet<int> scopeRunningValues,
                int memberIndex,
                int level,
                HashSet<int> runningValues)
            {
                return new RegionCompiler.EvalScope(scope, parent, previous, scopeRunningValues, memberIndex, level, runningValues);
            }

            /// <summary>
            /// Builds a member scope over the member's header with no position or level.
            /// TablixBuildState uses it for top-level members, each with no previous sibling.
            /// </summary>
            public static RegionCompiler.TablixEvalScope CreateInstance(
                DataTree<Aggregate>.TablixMember member,
                RegionCompiler.EvalScope parent,
                RegionCompiler.EvalScope previous = null)
            {
                return new RegionCompiler.TablixEvalScope(member, parent, previous);
            }

            public static RegionCompiler.TablixEvalScope CreateTablixMember(
                DataTree<Aggregate>.TablixMember member,
                RegionCompiler.EvalScope parent,
                RegionCompiler.EvalScope previous,
                int memberIndex,
                int level,
                HashSet<int> runningValues)
            {
                return new RegionCompiler.TablixEvalScope(member, parent, previous, memberIndex, level, runningValues);
            }

            /// <summary>
            /// List item constructor. Running values are enabled when either set is non-empty, and
            /// only the first item (no previous) seeds RunningValues from its own aggregates; later
            /// items got combined values from CreateCtx. Dictionary.Add would throw on a duplicate
            /// key, but a fresh store and a HashSet source rule that out.
            /// </summary>
            private EvalScope(
                DataTree<Aggregate>.Scope scope,
                RegionCompiler.EvalScope parent,
                RegionCompiler.EvalScope previous,
                HashSet<int> scopeRunningValues,
                int memberIndex,
                int level,
                HashSet<int> runningValues)
              : this(scope, parent, previous, (IExpressionContext)null, scopeRunningValues, scopeRunningValues.Count > 0 || runningValues.Count > 0)
            {
                this.memberIndex = memberIndex;
                this.Level = level;
                if (previous != null)
                    return;
                foreach (int index in runningValues)
                {
                    Aggregate aggregate = this.Scope.Values[index];
                    this.RunningValues.RunningValues.Add(index, aggregate);
                }
            }

            /// <summary>
            /// Explicit HierarchyContext members expose the same Parent and Previous links to the
            /// expression library.
            /// </summary>
            HierarchyContext HierarchyContext.Parent
            {
                get
                {
                    return this.Parent;
                }
            }

            HierarchyContext HierarchyContext.Previous
            {
                get
                {
                    return this.Previous;
                }
            }

            /// <summary>
            /// Resolves a path-based reference to an earlier scope; null when no such scope exists.
            /// </summary>
            public HierarchyContext FindPrevious(ExpressionPath[] path)
            {
                return RegionCompiler.PathResolver.FindPrevious(this, path);
            }

            /// <summary>
            /// Returns Variant.Null both when no slicer map was attached and when the name is
            /// absent.
            /// </summary>
            public Variant GetSlicer(string name)
            {
                Variant variant = default(Variant);
                if (!(this.Slicers?.TryGetValue(name, out variant) ?? false))
                    return Variant.Null;
                return variant;
            }

            /// <summary>
            /// Returns the hierarchy level of the scope found by walking parent steps up from this
            /// scope (axis 0) or from its column scope (any other axis, which needs a
            /// TablixEvalScope). For parent = 2 the loop moves up twice, stopping early at null. If
            /// no scope is found or its Scope is empty, it returns 0 when there is no column, and
            /// otherwise the first non-zero column level from GetColumnLevel.
            /// </summary>
            public Variant GetLevel(int parent, int axis)
            {
                RegionCompiler.EvalScope scope = axis == 0 ? this : ((RegionCompiler.TablixEvalScope)this).Column;
                for (; scope != null && parent-- > 0; scope = scope.Parent)
                {
                }
                if (scope == null || scope.Scope.IsEmpty)
                {
                    if ((this as RegionCompiler.TablixEvalScope)?.Column == null)
                        return Variant.Zero;
                    return new Variant(this.GetColumnLevel());
                }
                return new Variant(scope.Level);
            }

            /// <summary>
            /// Starts at the column scope's Level and, while the level is 0, moves up the column's
            /// parents taking each one's Level. With column levels 0, then 0, then 2 going up, it
            /// returns 2. It returns 0 if every level is 0.
            /// </summary>
            private int GetColumnLevel()
            {
                int level = ((RegionCompiler.TablixEvalScope)this).Column.Level;
                for (RegionCompiler.EvalScope scope = ((RegionCompiler.TablixEvalScope)this).Column.Parent; level == 0 && scope != null; level = scope.Level, scope = scope.Parent)
                {
                }
                return level;
            }

            /// <summary>
            /// Reads aggregate index from the scope reached by walking parent steps up on the
            /// chosen axis. When recursive is set and the target has a descendant accessor (leveled
            /// hierarchies only), the aggregates of all its descendant rows are combined into it.
            /// It returns Variant.Null when the walk runs off the top or the target has no Scope.
            /// </summary>
            public Variant GetAggregate(int index, int parent, int axis, bool recursive)
            {
                RegionCompiler.EvalScope target = axis == 0 ? this : ((RegionCompiler.TablixEvalScope)this).Column;
                for (; target != null && parent-- > 0; target = target.Parent)
                {
                }
                if (target == null || target.Scope == null)
                    return Variant.Null;
                Aggregate aggregate = target.Scope.Values[index];
                if (recursive && target.GetDescendants != null)
                {
                    foreach (DataTree<Aggregate>.Scope scope in target.GetDescendants())
                        aggregate = aggregate.Combine(ref scope.Values[index]);
                }
                return aggregate.GetValue();
            }

            /// <summary>
            /// Reads an aggregate from a nested region of an ancestor: after walking parent steps,
            /// it takes Scope.Regions[region].Scope.Values[index]. Both indexes must be in range.
            /// </summary>
            public Variant GetRegionAggregate(int index, int parent, int region)
            {
                RegionCompiler.EvalScope target = this;
                for (; target != null && parent-- > 0; target = target.Parent)
                {
                }
                if (target == null || target.Scope == null)
                    return Variant.Null;
                return target.Scope.Regions[region].Scope.Values[index].GetValue();
            }

            /// <summary>
            /// Returns the running aggregate stored for this scope. The index must have been
            /// registered at compile time for this level; otherwise the dictionary lookup fails.
            /// </summary>
            public Aggregate GetRunningValue(int index)
            {
                return this.RunningValues.RunningValues[index];
            }

            public Variant GetRunningValue(int[] aggregates)
            {
                return RegionCompiler.RunningValueHelper.GetRunningValue(this, aggregates);
            }

            public Variant GetCellRunningValue(int[] data)
            {
                return RegionCompiler.RunningValueHelper.GetCellRunningValue(this, data);
            }

            /// <summary>
            /// Collects interactive sort keys from this scope and each ancestor, looked up by scope
            /// Id. A sort is skipped when it names an aggregate scope other than
            /// SortExpressionScope, or when its expression was already taken from a nearer scope. A
            /// plain field or an aggregate without arguments maps to a details field index. An
            /// aggregate with arguments matches a details field with the same function name and
            /// first argument. When no field matches, the expression is rewritten and compiled. It
            /// returns null when no store is given or no keys result.
            /// </summary>
            public SortKey[] GetSort(
                InteractiveSortState store,
                Content details)
            {
                RegionCompiler.EvalScope.SortExpressionRewriter rewriter = new RegionCompiler.EvalScope.SortExpressionRewriter();
                rewriter.details = details;
                if (store == null || store.Count == 0)
                    return (SortKey[])null;
                HashSet<ExpressionInfo> expressionInfoSet = new HashSet<ExpressionInfo>();
                List<SortKey> sortKeys = new List<SortKey>();
                for (RegionCompiler.EvalScope scope = this; scope != null; scope = scope.Parent)
                {
                    InteractiveSort[] interactiveSortArray = store.Get(scope.Scope.Id);
                    if (interactiveSortArray != null)
                    {
                        foreach (InteractiveSort sort in interactiveSortArray)
                        {
                            RegionCompiler.EvalScope.SortAggregateMatcher matcher = new RegionCompiler.EvalScope.SortAggregateMatcher();
                            matcher.agg = AggregateHelper.Describe(sort.SortExpression as FunctionExpressionInfo);
                            // The scope test keeps a sort when it has no aggregate, or its
                            // aggregate does not specify a scope, or its aggregate scope equals
                            // SortExpressionScope. The set then keeps only the first occurrence of
                            // each expression, so the nearest scope wins.
                            if ((!(matcher.agg != (AggregateInfo)null) || !matcher.agg.IsScopeSpecified || !(matcher.agg.ScopeName != sort.SortExpressionScope)) && !expressionInfoSet.Contains(sort.SortExpression))
                            {
                                int index = matcher.agg == (AggregateInfo)null || matcher.agg.Arguments == null || matcher.agg.Arguments.Length == 0 ? rewriter.details.IndexOfListField(sort.SortExpression) : Array.FindIndex<ExpressionInfo>(rewriter.details.Fields, new Predicate<ExpressionInfo>(matcher.MatchesField));
                                if (index >= 0)
                                {
                                    sortKeys.Add(new SortKey(sort.SortExpressionScope, index, sort.Direction));
                                }
                                else
                                {
                                    // Before compiling, every part of the sort expression equal to
                                    // a details field is replaced by GetValue with that field's
                                    // index. The compiled key then reads values already computed
                                    // for the item.
                                    ExpressionInfo rewritten = sort.SortExpression.Replace(rewriter.rewriteFn ?? (rewriter.rewriteFn = new Func<ExpressionInfo, ExpressionInfo>(rewriter.Rewrite)));
                                    sortKeys.Add(new SortKey(sort.SortExpressionScope, Eval.Compile(rewritten, (Eval.CompileContext)null), sort.Direction));
                                }
                                expressionInfoSet.Add(sort.SortExpression);
                            }
                        }
                    }
                }
                if (sortKeys.Count != 0)
                    return sortKeys.ToArray();
                return (SortKey[])null;
            }

            /// <summary>
            /// Returns the sibling position of the ancestor chosen by distance and axis. The root
            /// scope (no Parent) and scopes without a position (memberIndex -1) give Variant.Null.
            /// </summary>
            public Variant GetGroupIndex(int distance, int axis)
            {
                RegionCompiler.EvalScope ancestor;
                if (this.Parent != null && this.TryGetAncestor(distance, axis, out ancestor) && ancestor.memberIndex >= 0)
                    return new Variant(ancestor.memberIndex);
                return Variant.Null;
            }

            /// <summary>
            /// Moves distance steps up from this scope, or from its column on a non-zero axis, and
            /// succeeds only while the current scope still has a Parent, so the topmost scope is
            /// never returned. For distance 0 it returns the start itself when that has a parent;
            /// for distance 1, the parent when the parent has a parent. A negative distance or a
            /// missing column fails.
            /// </summary>
            private bool TryGetAncestor(int distance, int axis, out RegionCompiler.EvalScope result)
            {
                result = axis == 0 ? this : ((RegionCompiler.TablixEvalScope)this).Column;
                if (distance < 0 || result == null)
                    return false;
                int num = 0;
                while (result.Parent != null)
                {
                    if (num == distance)
                        return true;
                    result = result.Parent;
                    ++num;
                }
                result = (RegionCompiler.EvalScope)null;
                return false;
            }

            /// <summary>
            /// Treats every nested region as a List and turns each of its groups into a child
            /// scope.
            /// </summary>
            private IEnumerable<RegionCompiler.EvalScope> GetRegionChildren(DataTree<Aggregate>.DataRegion region)
            {
                return ((IEnumerable<DataTree<Aggregate>.Scope>)((DataTree<Aggregate>.List)region).Groups).Select<DataTree<Aggregate>.Scope, RegionCompiler.EvalScope>(new Func<DataTree<Aggregate>.Scope, RegionCompiler.EvalScope>(CreateChild));
            }

            /// <summary>
            /// A child made this way has no previous sibling and empty running values. It serves
            /// only navigation and value reading in path lookups.
            /// </summary>
            private RegionCompiler.EvalScope CreateChild(DataTree<Aggregate>.Scope scope)
            {
                return new RegionCompiler.EvalScope(scope, this, (RegionCompiler.EvalScope)null, (IExpressionContext)null, (HashSet<int>)null, true);
            }

            private sealed class SortExpressionRewriter
            {
                public Content details;
                public Func<ExpressionInfo, ExpressionInfo> rewriteFn;

                public SortExpressionRewriter()
                {
                }

                /// <summary>
                /// Returns the expression unchanged unless it equals one of the details fields, in
                /// which case it returns a GetValue call whose integer constant argument is that
                /// field's index and whose result type is the original's.
                /// </summary>
                internal ExpressionInfo Rewrite(ExpressionInfo expression)
                {
                    RegionCompiler.EvalScope.FieldMatcher matcher = new RegionCompiler.EvalScope.FieldMatcher();
                    matcher.expr = expression;
                    int index = Array.FindIndex<ExpressionInfo>(this.details.Fields, new Predicate<ExpressionInfo>(matcher.IsSameExpression));
                    if (index < 0)
                        return matcher.expr;
                    return (ExpressionInfo)new FunctionExpressionInfo("", matcher.expr.ResultType, null, "GetValue", new ExpressionInfo[] { new ConstantExpressionInfo("", (object)index, ExpressionResultType.Integer, true) });
                }
            }

            private sealed class SortAggregateMatcher
            {
                public AggregateInfo agg;

                public SortAggregateMatcher()
                {
                }

                /// <summary>
                /// True when the field is a call to the same aggregate function as the sort, with
                /// at least one argument, and its first argument equals the sort aggregate's first
                /// argument. Callers use it only when the sort aggregate has arguments.
                /// </summary>
                internal bool MatchesField(ExpressionInfo field)
                {
                    FunctionExpressionInfo functionExpressionInfo = field as FunctionExpressionInfo;
                    if ((ExpressionInfo)functionExpressionInfo != (ExpressionInfo)null && functionExpressionInfo.MethodName == AggregateFunctions.Name(this.agg.Func) && ((IEnumerable<ExpressionInfo>)functionExpressionInfo.Arguments).Any<ExpressionInfo>())
                        return functionExpressionInfo.Arguments[0].Equals(this.agg.Arguments[0]);
                    return false;
                }
            }

            private sealed class FieldMatcher
            {
                public ExpressionInfo expr;

                public FieldMatcher()
                {
                }

                /// <summary>
                /// Uses ExpressionInfo's == operator to find a details field matching the
                /// expression.
                /// </summary>
                internal bool IsSameExpression(ExpressionInfo field)
                {
                    return field == this.expr;
                }
            }
        }

        /// <summary>
        /// Per-scope running-value storage. ScopeRunningValues lists the indexes that accumulate
        /// across siblings, RunningValues maps an aggregate index to its current running aggregate,
        /// CellRunningValues holds a cell's own running values by CellKey, and
        /// ScopeCellRunningValues holds totals that an ancestor scope carries for cells below it.
        /// </summary>
        private abstract class RunningValueStore
        {
            public abstract HashSet<int> ScopeRunningValues { get; }

            public abstract Dictionary<int, Aggregate> RunningValues { get; }

            public abstract Dictionary<RegionCompiler.CellKey, Aggregate> CellRunningValues { get; }

            public abstract Dictionary<RegionCompiler.CellAggregateKey, Aggregate> ScopeCellRunningValues { get; }
        }

        /// <summary>
        /// Store for scopes without running values. Each read of ScopeRunningValues returns a new
        /// empty set, and the dictionaries are null, so any attempt to read or add running values
        /// through this store fails.
        /// </summary>
        private class EmptyRunningValues : RegionCompiler.RunningValueStore
        {
            public static readonly RegionCompiler.EmptyRunningValues Instance = new RegionCompiler.EmptyRunningValues();

            public override HashSet<int> ScopeRunningValues
            {
                get
                {
                    return new HashSet<int>();
                }
            }

            public override Dictionary<int, Aggregate> RunningValues
            {
                get
                {
                    return (Dictionary<int, Aggregate>)null;
                }
            }

            public override Dictionary<RegionCompiler.CellKey, Aggregate> CellRunningValues
            {
                get
                {
                    return (Dictionary<RegionCompiler.CellKey, Aggregate>)null;
                }
            }

            public override Dictionary<RegionCompiler.CellAggregateKey, Aggregate> ScopeCellRunningValues
            {
                get
                {
                    return (Dictionary<RegionCompiler.CellAggregateKey, Aggregate>)null;
                }
            }
        }

        /// <summary>
        /// Store used by list and group scopes. It keeps index-level running values only; both cell
        /// dictionaries are null, so cell running values live only in tablix scopes.
        /// </summary>
        private class ScopedRunningValues : RegionCompiler.RunningValueStore
        {
            private readonly HashSet<int> scopeRunningValues;
            private readonly Dictionary<int, Aggregate> runningValues = new Dictionary<int, Aggregate>();

            public ScopedRunningValues(HashSet<int> vals)
            {
                this.scopeRunningValues = vals;
            }

            public override HashSet<int> ScopeRunningValues
            {
                get
                {
                    return this.scopeRunningValues;
                }
            }

            public override Dictionary<int, Aggregate> RunningValues
            {
                get
                {
                    return this.runningValues;
                }
            }

            public override Dictionary<RegionCompiler.CellKey, Aggregate> CellRunningValues
            {
                get
                {
                    return (Dictionary<RegionCompiler.CellKey, Aggregate>)null;
                }
            }

            public override Dictionary<RegionCompiler.CellAggregateKey, Aggregate> ScopeCellRunningValues
            {
                get
                {
                    return (Dictionary<RegionCompiler.CellAggregateKey, Aggregate>)null;
                }
            }
        }

        private static partial class PathResolver
        {
            internal enum ScopePathItemType
            {
                Values,
                Index,
                Last,
            }

            /// <summary>
            /// Locates the scope that a path refers to in the previous instance of an enclosing
            /// group. First it climbs from current, recording for each non-region path step the
            /// values at that step's indexes. From the scope above the path it takes the previous
            /// scope, then walks the reversed path back down: region steps enter nested lists by
            /// index, and group steps pick the group whose values equal the recorded ones. For path
            /// [Group{0}, Region{0}] from group "b" inside outer group O, the result is group "b"
            /// in the same list under O's previous sibling.
            /// </summary>
            public static HierarchyContext FindPrevious(
                RegionCompiler.EvalScope current,
                ExpressionPath[] path)
            {
                RegionCompiler.PathResolver.PathSearchState state = new RegionCompiler.PathResolver.PathSearchState();
                // Paths that start with a Tablix item are resolved against tablix members and body
                // cells.
                if (path.Length != 0 && path[0].PathType == PathItemType.Tablix)
                    return RegionCompiler.PathResolver.FindPreviousInTablix((RegionCompiler.TablixEvalScope)current, path);
                RegionCompiler.EvalScope start = RegionCompiler.PathResolver.CollectSearchKeys(current, path, out state.searchKeys);
                if (start == null)
                    return (HierarchyContext)null;
                RegionCompiler.EvalScope previous = RegionCompiler.PathResolver.FindPreviousScope(start);
                if (previous == null)
                    return (HierarchyContext)null;
                // Keys and path were gathered from the inside out, and both are reversed so the
                // descent runs from the outside in with matching positions.
                state.searchKeys.Reverse();
                path = ((IEnumerable<ExpressionPath>)path).Reverse<ExpressionPath>().ToArray<ExpressionPath>();
                state.evalContext = previous;
                // The descent starts from the previous scope's own aggregates and, if it is a
                // region scope, from its list, so a leading group step can search that list
                // directly.
                DataTree<Aggregate>.Scope scope = previous.Scope;
                DataTree<Aggregate>.List list = previous.Region as DataTree<Aggregate>.List;
                for (state.stepIndex = 0; state.stepIndex < path.Length; ++state.stepIndex)
                {
                    RegionCompiler.PathResolver.PathSearchStep step = new RegionCompiler.PathResolver.PathSearchStep();
                    step.state = state;
                    step.param = path[state.stepIndex];
                    if (step.param.IsRegion)
                    {
                        if (scope == null)
                            return (HierarchyContext)null;
                        // A region step needs a current scope and a List at the given position,
                        // and otherwise resolution fails with null.
                        list = ((IEnumerable<DataTree<Aggregate>.DataRegion>)scope.Regions).ElementAtOrDefault<DataTree<Aggregate>.DataRegion>(step.param.Indices[0]) as DataTree<Aggregate>.List;
                        if (list == null)
                            return (HierarchyContext)null;
                        state.evalContext = RegionCompiler.EvalScope.CreateInstance((DataTree<Aggregate>.DataRegion)list, state.evalContext, (RegionCompiler.EvalScope)null, (IExpressionContext)null, (HashSet<int>)null, (Dictionary<string, Variant>)null, (HashSet<int>)null);
                    }
                    else
                    {
                        if (list == null)
                            return (HierarchyContext)null;
                        // Candidate groups are compared through PathSearchStep.Matches, using the
                        // key list for the current step index in the shared state.
                        scope = ((IEnumerable<DataTree<Aggregate>.Scope>)list.Groups).FirstOrDefault<DataTree<Aggregate>.Scope>(new Func<DataTree<Aggregate>.Scope, bool>(step.Matches));
                        if (scope == null)
                            return (HierarchyContext)null;
                        state.evalContext = new RegionCompiler.EvalScope(scope, state.evalContext, (RegionCompiler.EvalScope)null, (IExpressionContext)null, (HashSet<int>)null, true);
                    }
                }
                // An empty path returns the previous scope itself, because scope starts as its
                // Scope.
                if (scope != null)
                    return (HierarchyContext)state.evalContext;
                return (HierarchyContext)null;
            }

            /// <summary>
            /// Returns start.Previous when it exists. Otherwise it climbs parents until it finds
            /// one with a previous sibling, counting one extra level for each region scope it
            /// passes, and then descends that many times into the last child (the last group of the
            /// nested lists), stopping early when no child exists. If start has no Previous, its
            /// parent region R has none either, and R's parent group G has previous G', the depth
            /// stays 1 and the last child of G' is returned.
            /// </summary>
            private static RegionCompiler.EvalScope FindPreviousScope(RegionCompiler.EvalScope start)
            {
                RegionCompiler.EvalScope previous = start.Previous;
                if (previous != null)
                    return previous;
                int depth = 1;
                RegionCompiler.EvalScope scope = start.Parent;
                // The assignment inside the condition leaves previous holding the first non-null
                // Previous found, which ends the loop.
                while (scope != null && (previous = scope.Previous) == null)
                {
                    scope = scope.Parent;
                    if ((scope?.Region) != null)
                        ++depth;
                }
                if (previous != null)
                {
                    while (depth > 0)
                    {
                        RegionCompiler.EvalScope last = previous.Children.LastOrDefault<RegionCompiler.EvalScope>();
                        if (last != null)
                            previous = last;
                        else
                            break;
                        --depth;
                    }
                    return previous;
                }
                return (RegionCompiler.EvalScope)null;
            }

            /// <summary>
            /// Walks up one parent for each path item, innermost first. Group items record the
            /// values at their indexes from the current scope; region items record an empty list.
            /// It returns the scope just above the last item, or null when the chain is not longer
            /// than the path, which makes FindPrevious return null.
            /// </summary>
            private static RegionCompiler.EvalScope CollectSearchKeys(RegionCompiler.EvalScope start, IEnumerable<ExpressionPath> path, out List<List<Variant>> searchKeys)
            {
                RegionCompiler.PathResolver.ScopeValueLookup lookup = new RegionCompiler.PathResolver.ScopeValueLookup();
                lookup.scope = start;
                searchKeys = new List<List<Variant>>();
                foreach (ExpressionPath item in path)
                {
                    if (lookup.scope == null)
                        break;
                    List<Variant> variantList = new List<Variant>();
                    if (!item.IsRegion)
                        variantList.AddRange(((IEnumerable<int>)item.Indices).Select<int, Variant>(lookup.readValueFn ?? (lookup.readValueFn = new Func<int, Variant>(lookup.ReadValue))));
                    searchKeys.Add(variantList);
                    lookup.scope = lookup.scope.Parent;
                }
                return lookup.scope;
            }

            /// <summary>
            /// Tablix form of FindPrevious. It skips the leading Tablix marker; a following Column
            /// item selects the column axis and is dropped when current is a header scope with no
            /// column. Walking the path upward, it pushes member indexes, header values and Last
            /// markers onto a stack, until a Group item after a Scope item finds a previous
            /// sibling. It then replays the stack downward from that sibling's member to pick a
            /// member, and returns a header scope or a body cell scope for it, or null when nothing
            /// matches.
            /// </summary>
            private static HierarchyContext FindPreviousInTablix(RegionCompiler.TablixEvalScope current, ExpressionPath[] path)
            {
                DataTree<Aggregate>.Tablix tablix = RegionCompiler.FindTablix((RegionCompiler.EvalScope)current);
                path = ((IEnumerable<ExpressionPath>)path).Skip<ExpressionPath>(1).ToArray<ExpressionPath>();
                // isColumn: after the Tablix marker the next path item is a Column item. noColumn:
                // current has no column scope.
                bool isColumn = path.Length != 0 && path[0].PathType == PathItemType.Column;
                bool noColumn = current.Column == null;
                if (isColumn && noColumn)
                    path = ((IEnumerable<ExpressionPath>)path).Skip<ExpressionPath>(1).ToArray<ExpressionPath>();
                Stack<RegionCompiler.PathResolver.ScopePathItem> pathItems = new Stack<RegionCompiler.PathResolver.ScopePathItem>();
                RegionCompiler.TablixEvalScope scope = current;
                bool inScope = false;
                bool found = false;
                foreach (ExpressionPath item in path)
                {
                    switch (item.PathType)
                    {
                        case PathItemType.Scope:
                            inScope = true;
                            break;
                        case PathItemType.Member:
                            pathItems.Push(RegionCompiler.PathResolver.ScopePathItem.Idx(item.Indices[0]));
                            break;
                        case PathItemType.Group:
                            // Before the Scope marker, Group steps climb, remembering the current
                            // member's header values so the same group can be found again under
                            // the previous sibling.
                            if (!inScope)
                            {
                                DataTree<Aggregate>.TablixMember member = scope.Member;
                                if (member?.Header != null && member.Header.Values.Length != 0)
                                {
                                    Variant[] columns = Array.ConvertAll<Aggregate, Variant>(member.Header.Values, RegionCompiler.PathResolver.ValueSelectors.toVariantConverter ?? (RegionCompiler.PathResolver.ValueSelectors.toVariantConverter = new Converter<Aggregate, Variant>(RegionCompiler.PathResolver.ValueSelectors.Instance.ToVariantForConvert)));
                                    pathItems.Push(RegionCompiler.PathResolver.ScopePathItem.Values(columns));
                                }
                                scope = (RegionCompiler.TablixEvalScope)scope.Parent;
                            }
                            else if (scope.Previous != null)
                            {
                                scope = (RegionCompiler.TablixEvalScope)scope.Previous;
                                found = true;
                            }
                            else
                            {
                                pathItems.Push(RegionCompiler.PathResolver.ScopePathItem.Last());
                                scope = (RegionCompiler.TablixEvalScope)scope.Parent;
                            }
                            break;
                        case PathItemType.Column:
                            scope = scope.Column;
                            break;
                        default:
                            scope = (RegionCompiler.TablixEvalScope)scope.Parent;
                            break;
                    }
                    if (found)
                        break;
                }
                if (!found)
                    return (HierarchyContext)null;
                DataTree<Aggregate>.TablixMember source = scope.Member;
                while (pathItems.Count > 0)
                {
                    RegionCompiler.PathResolver.PathItemMatcher matcher = new RegionCompiler.PathResolver.PathItemMatcher();
                    matcher.pathItem = pathItems.Pop();
                    // Candidates are the chosen member's children or, when no member has been
                    // picked yet, the tablix's top-level column or row members according to
                    // isColumn. Index items index into this array directly and Last items take its
                    // final element.
                    DataTree<Aggregate>.TablixMember[] collection = source != null ? ((IEnumerable<DataTree<Aggregate>.TablixMember>)source.Members).ToArray<DataTree<Aggregate>.TablixMember>() : (isColumn ? tablix.ColumnMembers : tablix.RowMembers);
                    switch (matcher.pathItem.Type)
                    {
                        case RegionCompiler.PathResolver.ScopePathItemType.Values:
                            source = ((IEnumerable<DataTree<Aggregate>.TablixMember>)collection).FirstOrDefault<DataTree<Aggregate>.TablixMember>(new Func<DataTree<Aggregate>.TablixMember, bool>(matcher.MatchesHeader));
                            break;
                        case RegionCompiler.PathResolver.ScopePathItemType.Index:
                            source = collection[matcher.pathItem.Index];
                            break;
                        case RegionCompiler.PathResolver.ScopePathItemType.Last:
                            source = ((IEnumerable<DataTree<Aggregate>.TablixMember>)collection).Last<DataTree<Aggregate>.TablixMember>();
                            break;
                    }
                    // Only non-collection members get their own scope, so collection members are
                    // passed through during the descent.
                    if (source != null && !source.IsCollection)
                        scope = new RegionCompiler.TablixEvalScope(source, (RegionCompiler.EvalScope)scope, (RegionCompiler.EvalScope)null);
                }
                if (source == null)
                    return (HierarchyContext)null;
                // A header scope (no column) resolves to the member's header aggregates.
                if (noColumn)
                    return (HierarchyContext)new RegionCompiler.EvalScope(source.Header, (RegionCompiler.EvalScope)scope, (RegionCompiler.EvalScope)null, (IExpressionContext)null, (HashSet<int>)null, true);
                // Body cells exist only for leaf members, whose Id is non-negative.
                if (source.Id < 0)
                    return (HierarchyContext)null;
                // Row axis: the cell at the found row member and the current column member. Column
                // axis: the cell at the current row member and the found column member, with the
                // new scope passed as the cell's column.
                if (!isColumn)
                    return (HierarchyContext)new RegionCompiler.TablixEvalScope(tablix.Body[source.Id].Cells[current.Column.Member.Id], (RegionCompiler.EvalScope)scope, (RegionCompiler.EvalScope)null);
                return (HierarchyContext)new RegionCompiler.TablixEvalScope(tablix.Body[((RegionCompiler.TablixEvalScope)current.Parent).Member.Id].Cells[source.Id], current.Parent, (RegionCompiler.EvalScope)null, scope);
            }

            internal partial class ScopePathItem
            {
                /// <summary>
                /// Kind of step replayed during the tablix descent: match by header values, pick by
                /// index, or take the last member.
                /// </summary>
                public RegionCompiler.PathResolver.ScopePathItemType Type;
                public int Index;
                public Variant[] ScopeValues;

                public static RegionCompiler.PathResolver.ScopePathItem Values(Variant[] values)
                {
                    return new RegionCompiler.PathResolver.ScopePathItem()
                    {
                        Type = RegionCompiler.PathResolver.ScopePathItemType.Values,
                        ScopeValues = values
                    };
                }

                public static RegionCompiler.PathResolver.ScopePathItem Last()
                {
                    return new RegionCompiler.PathResolver.ScopePathItem()
                    {
                        Type = RegionCompiler.PathResolver.ScopePathItemType.Last
                    };
                }

                public static RegionCompiler.PathResolver.ScopePathItem Idx(int idx)
                {
                    return new RegionCompiler.PathResolver.ScopePathItem()
                    {
                        Type = RegionCompiler.PathResolver.ScopePathItemType.Index,
                        Index = idx
                    };
                }

                /// <summary>
                /// Readable form of a step, for example Values(a,b), Index(2) or Last.
                /// </summary>
                public override string ToString()
                {
                    switch (this.Type)
                    {
                        case RegionCompiler.PathResolver.ScopePathItemType.Values:
                            return "Values(" + string.Join<Variant>(",", (IEnumerable<Variant>)this.ScopeValues) + ")";
                        case RegionCompiler.PathResolver.ScopePathItemType.Index:
                            return string.Format("Index({0})", (object)this.Index);
                        case RegionCompiler.PathResolver.ScopePathItemType.Last:
                            return "Last";
                        default:
                            return base.ToString();
                    }
                }
            }

            /// <summary>
            /// Holds the two Aggregate-to-Variant converters and their lazily cached delegates;
            /// both read the aggregate's value.
            /// </summary>
            [Serializable]
            private sealed class ValueSelectors
            {
                public static readonly RegionCompiler.PathResolver.ValueSelectors Instance = new RegionCompiler.PathResolver.ValueSelectors();
                public static Converter<Aggregate, Variant> toVariantConverter;
                public static Func<Aggregate, Variant> toVariantSelector;

                public ValueSelectors()
                {
                }

                internal Variant ToVariantForConvert(Aggregate aggregate)
                {
                    return aggregate.GetValue();
                }

                internal Variant ToVariantForSelect(Aggregate aggregate)
                {
                    return aggregate.GetValue();
                }
            }

            /// <summary>
            /// State shared by all steps of one descent: the current evaluation context, the key
            /// lists per step, and the index of the step running now, which Matches reads.
            /// </summary>
            private sealed class PathSearchState
            {
                public RegionCompiler.EvalScope evalContext;
                public List<List<Variant>> searchKeys;
                public int stepIndex;
            }

            private sealed class PathSearchStep
            {
                public ExpressionPath param;
                public RegionCompiler.PathResolver.PathSearchState state;

                public PathSearchStep()
                {
                }

                /// <summary>
                /// Wraps the candidate group in a temporary scope under the current context, reads
                /// its values at the step's indexes and compares them element by element with the
                /// keys recorded for this step.
                /// </summary>
                internal bool Matches(DataTree<Aggregate>.Scope scope)
                {
                    RegionCompiler.PathResolver.ScopeValueReader reader = new RegionCompiler.PathResolver.ScopeValueReader();
                    reader.ctx = new RegionCompiler.EvalScope(scope, this.state.evalContext, (RegionCompiler.EvalScope)null, (IExpressionContext)null, (HashSet<int>)null, true);
                    return ArrayComparer.ArrEq<Variant>(Array.ConvertAll<int, Variant>(this.param.Indices, new Converter<int, Variant>(reader.ReadValue)), this.state.searchKeys[this.state.stepIndex].ToArray());
                }
            }

            private sealed class ScopeValueReader
            {
                public RegionCompiler.EvalScope ctx;

                /// <summary>
                /// Reads the aggregate value at index from the candidate scope.
                /// </summary>
                internal Variant ReadValue(int index)
                {
                    return this.ctx.Scope.Values[index].GetValue();
                }
            }

            private sealed class ScopeValueLookup
            {
                public RegionCompiler.EvalScope scope;
                public Func<int, Variant> readValueFn;

                public ScopeValueLookup()
                {
                }

                /// <summary>
                /// Reads the aggregate value at index from the scope CollectSearchKeys is currently
                /// at; the caller moves scope up after each item.
                /// </summary>
                internal Variant ReadValue(int index)
                {
                    return this.scope.Scope.Values[index].GetValue();
                }
            }

            private sealed class PathItemMatcher
            {
                public RegionCompiler.PathResolver.ScopePathItem pathItem;

                public PathItemMatcher()
                {
                }

                /// <summary>
                /// True when the member's header values equal the recorded values element by
                /// element.
                /// </summary>
                internal bool MatchesHeader(DataTree<Aggregate>.TablixMember member)
                {
                    return ArrayComparer.ArrEq<Variant>(((IEnumerable<Aggregate>)member.Header.Values).Select<Aggregate, Variant>(RegionCompiler.PathResolver.ValueSelectors.toVariantSelector ?? (RegionCompiler.PathResolver.ValueSelectors.toVariantSelector = new Func<Aggregate, Variant>(RegionCompiler.PathResolver.ValueSelectors.Instance.ToVariantForSelect))).ToArray<Variant>(), this.pathItem.ScopeValues);
                }
            }
        }

        /// <summary>
        /// Store for tablix scopes, which holds all four collections. A null scopeRunningValues
        /// makes CombineRunningValues accumulate every index instead of restarting some.
        /// </summary>
        private class FullRunningValueStore : RegionCompiler.RunningValueStore
        {
            private readonly HashSet<int> scopeRunningValues;
            private readonly Dictionary<int, Aggregate> runningValues = new Dictionary<int, Aggregate>();
            private readonly Dictionary<RegionCompiler.CellKey, Aggregate> cellRunningValues = new Dictionary<RegionCompiler.CellKey, Aggregate>();
            private readonly Dictionary<RegionCompiler.CellAggregateKey, Aggregate> scopeCellRunningValues = new Dictionary<RegionCompiler.CellAggregateKey, Aggregate>();

            public FullRunningValueStore(HashSet<int> runningValues = null)
            {
                this.scopeRunningValues = runningValues;
            }

            public override HashSet<int> ScopeRunningValues
            {
                get
                {
                    return this.scopeRunningValues;
                }
            }

            public override Dictionary<int, Aggregate> RunningValues
            {
                get
                {
                    return this.runningValues;
                }
            }

            public override Dictionary<RegionCompiler.CellKey, Aggregate> CellRunningValues
            {
                get
                {
                    return this.cellRunningValues;
                }
            }

            public override Dictionary<RegionCompiler.CellAggregateKey, Aggregate> ScopeCellRunningValues
            {
                get
                {
                    return this.scopeCellRunningValues;
                }
            }
        }

        /// <summary>
        /// Evaluation scope inside a tablix. Member is set for member scopes and Column for body
        /// cells, where Parent is the row member scope and Column the column member scope. Cell
        /// running values and cross aggregates rely on this layout.
        /// </summary>
        private class TablixEvalScope : RegionCompiler.EvalScope, CrossAggregateContext, HierarchyContext, Eval.IContext
        {
            public readonly DataTree<Aggregate>.TablixMember Member;
            public readonly RegionCompiler.TablixEvalScope Column;

            /// <summary>
            /// Scope for a tablix region. The store starts with the compile-time scope set, and the
            /// first tablix in a sibling chain seeds its running values from the region's own
            /// aggregates.
            /// </summary>
            public TablixEvalScope(
                DataTree<Aggregate>.DataRegion region,
                RegionCompiler.EvalScope parent,
                RegionCompiler.EvalScope previous = null,
                IExpressionContext expressionContext = null,
                HashSet<int> scopeRunningValues = null,
                HashSet<int> runningValues = null)
              : base(region.Scope, parent, (RegionCompiler.RunningValueStore)new RegionCompiler.FullRunningValueStore(scopeRunningValues), previous, expressionContext)
            {
                this.Region = region;
                if (previous != null)
                    return;
                if (runningValues != null)
                {
                    foreach (int index in runningValues)
                    {
                        Aggregate aggregate = region.Scope.Values[index];
                        this.RunningValues.RunningValues.Add(index, aggregate);
                    }
                }
            }

            public TablixEvalScope(
                DataTree<Aggregate>.Scope scope,
                RegionCompiler.EvalScope parent,
                RegionCompiler.EvalScope previous = null)
              : base(scope, parent, (RegionCompiler.RunningValueStore)new RegionCompiler.FullRunningValueStore((HashSet<int>)null), previous, (IExpressionContext)null)
            {
            }

            /// <summary>
            /// Body cell scope. Its store starts empty and is filled by CombineCellRunningValues
            /// before the cell's fields are evaluated.
            /// </summary>
            public TablixEvalScope(
                DataTree<Aggregate>.Scope scope,
                RegionCompiler.EvalScope parent,
                RegionCompiler.EvalScope previous,
                RegionCompiler.TablixEvalScope column)
              : base(scope, parent, (RegionCompiler.RunningValueStore)new RegionCompiler.FullRunningValueStore((HashSet<int>)null), previous, (IExpressionContext)null)
            {
                this.Column = column;
            }

            /// <summary>
            /// Member instance from EnumerateMembers. The chained constructor has already built the
            /// store and combined it with the previous member. Only the first member seeds from
            /// runningValuesIdxs, which must be non-null.
            /// </summary>
            public TablixEvalScope(
                DataTree<Aggregate>.TablixMember member,
                RegionCompiler.EvalScope parent,
                RegionCompiler.EvalScope previous,
                int memberIndex,
                int level,
                HashSet<int> runningValuesIdxs)
              : this(member, parent, previous)
            {
                this.Member = member;
                this.memberIndex = memberIndex;
                this.Level = level;
                if (previous != null)
                    return;
                foreach (int index in runningValuesIdxs)
                {
                    Aggregate aggregate = this.Scope.Values[index];
                    this.RunningValues.RunningValues.Add(index, aggregate);
                }
            }

            /// <summary>
            /// Member header scope. The base call asks for no running values, and the store is then
            /// replaced: with a previous member it shares that member's scope set and combines its
            /// running values with this header's aggregates; without one it starts empty with a
            /// null scope set.
            /// </summary>
            public TablixEvalScope(
                DataTree<Aggregate>.TablixMember member,
                RegionCompiler.EvalScope parent,
                RegionCompiler.EvalScope previous = null)
              : base(member.Header, parent, previous, (IExpressionContext)null, (HashSet<int>)null, false)
            {
                this.Member = member;
                if (previous != null)
                {
                    this.RunningValues = (RegionCompiler.RunningValueStore)new RegionCompiler.FullRunningValueStore(previous.RunningValues.ScopeRunningValues);
                    RegionCompiler.RunningValueHelper.CombineRunningValues(this.Scope, previous.RunningValues, this.RunningValues);
                }
                else
                    this.RunningValues = (RegionCompiler.RunningValueStore)new RegionCompiler.FullRunningValueStore((HashSet<int>)null);
            }

            /// <summary>
            /// Reads an aggregate from another body cell. A distance of 0 uses the current row or
            /// column member's Id. A larger distance takes the ancestor at that distance among
            /// non-collection member scopes, picks its child at rowMemberId or colMemberId and
            /// descends to that child's first leaf. It returns Variant.Null when there is no tablix
            /// or either ancestor is missing. Ids index tablix.Body and Cells directly.
            /// </summary>
            public Variant GetCrossAggregate(
                int rowMemberId,
                int rowDistance,
                int colMemberId,
                int colDistance,
                int exprIndex)
            {
                DataTree<Aggregate>.Tablix tablix = RegionCompiler.FindTablix((RegionCompiler.EvalScope)this);
                if (tablix == null)
                    return Variant.Null;
                RegionCompiler.TablixEvalScope rowScope = (RegionCompiler.TablixEvalScope)this.Parent;
                RegionCompiler.TablixEvalScope rowAncestor = RegionCompiler.TablixEvalScope.FindMemberAncestor(rowDistance, this.Parent);
                if (rowAncestor == null)
                    return Variant.Null;
                RegionCompiler.TablixEvalScope columnAncestor = RegionCompiler.TablixEvalScope.FindMemberAncestor(colDistance, (RegionCompiler.EvalScope)this.Column);
                if (columnAncestor == null)
                    return Variant.Null;
                int rowId = rowDistance == 0 ? rowScope.Member.Id : RegionCompiler.TablixEvalScope.FirstLeaf(rowAncestor.Member.Members[rowMemberId]).Id;
                int columnId = colDistance == 0 ? this.Column.Member.Id : RegionCompiler.TablixEvalScope.FirstLeaf(columnAncestor.Member.Members[colMemberId]).Id;
                return tablix.Body[rowId].Cells[columnId].Values[exprIndex].GetValue();
            }

            /// <summary>
            /// Follows first children down to a member with none. For A with children [B, C] and B
            /// with children [D], it returns D.
            /// </summary>
            private static DataTree<Aggregate>.TablixMember FirstLeaf(DataTree<Aggregate>.TablixMember member)
            {
                while (member.Members.Count > 0)
                    member = member.Members[0];
                return member;
            }

            /// <summary>
            /// Walks the parent sequence from start, keeps tablix scopes that are not collection
            /// members, skips distance of them and returns the next one, or null.
            /// </summary>
            private static RegionCompiler.TablixEvalScope FindMemberAncestor(int distance, RegionCompiler.EvalScope start)
            {
                return IterateExtensions.Iterate<RegionCompiler.EvalScope>(start, RegionCompiler.TablixEvalScope.TablixSelectors.parentSelector ?? (RegionCompiler.TablixEvalScope.TablixSelectors.parentSelector = new Func<RegionCompiler.EvalScope, RegionCompiler.EvalScope>(RegionCompiler.TablixEvalScope.TablixSelectors.Instance13.GetParentScope)))
                    .OfType<RegionCompiler.TablixEvalScope>()
                    .Where<RegionCompiler.TablixEvalScope>(RegionCompiler.TablixEvalScope.TablixSelectors.notCollectionFilter ?? (RegionCompiler.TablixEvalScope.TablixSelectors.notCollectionFilter = new Func<RegionCompiler.TablixEvalScope, bool>(RegionCompiler.TablixEvalScope.TablixSelectors.Instance13.IsNotCollection)))
                    .Skip<RegionCompiler.TablixEvalScope>(distance)
                    .FirstOrDefault<RegionCompiler.TablixEvalScope>();
            }

            [Serializable]
            private sealed class TablixSelectors
            {
                public static readonly RegionCompiler.TablixEvalScope.TablixSelectors Instance13 = new RegionCompiler.TablixEvalScope.TablixSelectors();
                public static Func<RegionCompiler.EvalScope, RegionCompiler.EvalScope> parentSelector;
                public static Func<RegionCompiler.TablixEvalScope, bool> notCollectionFilter;

                public TablixSelectors()
                {
                }

                internal RegionCompiler.EvalScope GetParentScope(RegionCompiler.EvalScope scope)
                {
                    return scope.Parent;
                }

                internal bool IsNotCollection(RegionCompiler.TablixEvalScope scope)
                {
                    return !scope.Member.IsCollection;
                }
            }
        }

        /// <summary>
        /// Output-side node for one tablix member: its evaluation context, evaluated header,
        /// collection flag, definition leaf index, aggregate id, leaf id function and memoized
        /// child factory. TablixBuildState builds rows from the leaf nodes, and MakeMember converts
        /// nodes to output members.
        /// </summary>
        private class MemberNode
        {
            /// <summary>
            /// Cache for the leaf id; negative means not yet computed.
            /// </summary>
            private int id = -1;
            public readonly RegionCompiler.TablixEvalScope Context;
            public readonly RegionCompiler.MemberListFn MakeMembers;
            public readonly DataTree<object>.Scope Header;
            public readonly bool IsCollection;
            public readonly int DefIndex;
            public readonly int AggregateId;
            public readonly LeafHelpers.MemberIdFn<RegionCompiler.MemberNode> IdFn;

            public static RegionCompiler.MemberNode Create(
                RegionCompiler.TablixEvalScope context,
                DataTree<object>.Scope header,
                bool isCollection,
                int defIndex,
                int aggregateId,
                LeafHelpers.MemberIdFn<RegionCompiler.MemberNode> idFn,
                RegionCompiler.MemberListFn makeMembers)
            {
                return new RegionCompiler.MemberNode(context, header, isCollection, defIndex, aggregateId, idFn, RegionCompiler.MemoizeMembers(makeMembers));
            }

            private MemberNode(
                RegionCompiler.TablixEvalScope context,
                DataTree<object>.Scope header,
                bool isCollection,
                int defIndex,
                int aggregateId,
                LeafHelpers.MemberIdFn<RegionCompiler.MemberNode> idFn,
                RegionCompiler.MemberListFn makeMembers)
            {
                this.Context = context;
                this.Header = header;
                this.DefIndex = defIndex;
                this.IsCollection = isCollection;
                this.AggregateId = aggregateId;
                this.IdFn = idFn;
                this.MakeMembers = makeMembers;
            }

            /// <summary>
            /// A node is a leaf only if it is not a collection and its definition received a leaf
            /// index.
            /// </summary>
            public bool IsLeaf
            {
                get
                {
                    if (!this.IsCollection)
                        return this.DefIndex >= 0;
                    return false;
                }
            }

            /// <summary>
            /// Non-leaf nodes always return -1. For leaves the id is computed once through IdFn and
            /// cached, though a negative result would be recomputed on every read.
            /// </summary>
            public int Id
            {
                get
                {
                    if (!this.IsLeaf)
                        return -1;
                    if (this.id < 0)
                        this.id = this.IdFn(this);
                    return this.id;
                }
            }

            public IEnumerable<RegionCompiler.MemberNode> Members
            {
                get
                {
                    return this.MakeMembers();
                }
            }

            /// <summary>
            /// Children are passed as a factory, so child output members are built only when read.
            /// </summary>
            public DataTree<object>.TablixMember MakeMember()
            {
                return new DataTree<object>.TablixMember(this.Header, this.IsCollection, this.Id, new Func<IReadOnlyList<DataTree<object>.TablixMember>>(this.MakeChildMembers));
            }

            private IReadOnlyList<DataTree<object>.TablixMember> MakeChildMembers()
            {
                return this.Members.Select<RegionCompiler.MemberNode, DataTree<object>.TablixMember>(RegionCompiler.MemberNode.MemberSelectors.toMemberFn ?? (RegionCompiler.MemberNode.MemberSelectors.toMemberFn = new Func<RegionCompiler.MemberNode, DataTree<object>.TablixMember>(RegionCompiler.MemberNode.MemberSelectors.Instance14.ToMember))).Memoize<DataTree<object>.TablixMember>();
            }

            [Serializable]
            private sealed class MemberSelectors
            {
                public static readonly RegionCompiler.MemberNode.MemberSelectors Instance14 = new RegionCompiler.MemberNode.MemberSelectors();
                public static Func<RegionCompiler.MemberNode, DataTree<object>.TablixMember> toMemberFn;

                public MemberSelectors()
                {
                }

                internal DataTree<object>.TablixMember ToMember(RegionCompiler.MemberNode node)
                {
                    return node.MakeMember();
                }
            }
        }

        /// <summary>
        /// Running-value arithmetic at evaluation time: reading running totals that continue across
        /// enclosing groups, seeding stores for sibling chains, and updating cell-level totals
        /// owned by ancestor scopes.
        /// </summary>
        private static class RunningValueHelper
        {
            /// <summary>
            /// Starts from this scope's running aggregate for the first index, then for each middle
            /// index combines the running value of the preceding sibling of each successive
            /// ancestor. For [a] or [a,b] only this scope's value for a is returned. For [a,b,c] it
            /// is combined with the value for b read from scope.Parent.Previous when that exists.
            /// An empty array gives Variant.Null.
            /// </summary>
            public static Variant GetRunningValue(
                RegionCompiler.EvalScope scope,
                int[] aggregateIndexes)
            {
                if (aggregateIndexes.Length == 0)
                    return Variant.Null;
                Aggregate a = scope.GetRunningValue(aggregateIndexes[0]);
                RegionCompiler.EvalScope previous = scope.Parent;
                foreach (int aggregateIndex in ((IEnumerable<int>)aggregateIndexes).Take<int>(Math.Max(aggregateIndexes.Length - 1, 1)).Skip<int>(1))
                {
                    if (previous.Previous != null)
                    {
                        Aggregate b = previous.Previous.GetRunningValue(aggregateIndex);
                        a = a.Combine(ref b);
                    }
                    previous = previous.Parent;
                }
                return a.GetValue();
            }

            /// <summary>
            /// Starts above the outermost tablix region. For indexes from data[3] on, it combines
            /// the running values of each ancestor's preceding sibling. It then reads this cell's
            /// own running value keyed by (data[0], data[1], data[2]) and combines the two. There
            /// must be a tablix region above the scope.
            /// </summary>
            public static Variant GetCellRunningValue(
                RegionCompiler.EvalScope scope,
                int[] data)
            {
                RegionCompiler.EvalScope parentScope = scope;
                Aggregate? nullable = new Aggregate?();
                parentScope = RegionCompiler.RunningValueHelper.FindOutermostTablix(parentScope);
                parentScope = parentScope.Parent;
                if (parentScope.Previous != null)
                {
                    foreach (int index in ((IEnumerable<int>)data).Skip<int>(3))
                    {
                        if (parentScope.Previous != null)
                        {
                            Aggregate b2 = parentScope.Previous.GetRunningValue(index);
                            Aggregate? combined;
                            if (!nullable.HasValue)
                            {
                                combined = new Aggregate?(b2);
                            }
                            else
                            {
                                Aggregate valueOrDefault = nullable.GetValueOrDefault();
                                Aggregate b1 = valueOrDefault.Combine(ref b2);
                                combined = new Aggregate?(b1);
                            }
                            nullable = combined;
                        }
                        parentScope = parentScope.Parent;
                    }
                }
                // The key uses the two distances as Row and Column, matching the CellKey built
                // from a CellAggregateKey in CombineCellRunningValues.
                Aggregate a = scope.RunningValues.CellRunningValues[new RegionCompiler.CellKey(data[0], data[1], data[2])];
                if (!nullable.HasValue)
                    return a.GetValue();
                Aggregate b = nullable.Value;
                Variant variant = b.Combine(ref a).GetValue();
                return variant;
            }

            /// <summary>
            /// For the first sibling it returns a fresh store with the given scope set and no
            /// values; the constructors seed those values afterwards. For later siblings the
            /// previous sibling's scope set is inherited and the argument is ignored.
            /// </summary>
            public static RegionCompiler.RunningValueStore CreateCtx(
                HashSet<int> scopeRunningValues,
                RegionCompiler.EvalScope previous,
                DataTree<Aggregate>.Scope scope)
            {
                if (previous == null)
                    return (RegionCompiler.RunningValueStore)new RegionCompiler.ScopedRunningValues(scopeRunningValues);
                RegionCompiler.ScopedRunningValues vals = new RegionCompiler.ScopedRunningValues(previous.RunningValues.ScopeRunningValues);
                RegionCompiler.RunningValueHelper.CombineRunningValues(scope, previous.RunningValues, (RegionCompiler.RunningValueStore)vals);
                return (RegionCompiler.RunningValueStore)vals;
            }

            /// <summary>
            /// Builds this scope's running values from its predecessor's. Each index in the scope
            /// set, or every index when the set is null, combines the predecessor's running
            /// aggregate with this scope's aggregate. Any other index restarts at this scope's own
            /// aggregate. With predecessor keys {3, 5} and scope set {3}, index 3 becomes
            /// previous[3] combined with Values[3], and index 5 becomes Values[5]. result must not
            /// already hold those keys.
            /// </summary>
            public static void CombineRunningValues(
                DataTree<Aggregate>.Scope scope,
                RegionCompiler.RunningValueStore previous,
                RegionCompiler.RunningValueStore result)
            {
                foreach (KeyValuePair<int, Aggregate> runningValue in previous.RunningValues)
                {
                    if (result.ScopeRunningValues == null || result.ScopeRunningValues.Contains(runningValue.Key))
                    {
                        Aggregate b = scope.Values[runningValue.Key];
                        Aggregate a = runningValue.Value.Combine(ref b);
                        result.RunningValues.Add(runningValue.Key, a);
                    }
                    else
                    {
                        Aggregate aggregate = scope.Values[runningValue.Key];
                        result.RunningValues.Add(runningValue.Key, aggregate);
                    }
                }
            }

            /// <summary>
            /// Updates a body cell's running values before its fields run. Each key's owner is the
            /// row ancestor at RowScopeDistance, overridden by the column ancestor at
            /// ColScopeDistance when that is also set, or otherwise the outermost tablix. If the
            /// owner already has a total for the key, the cell stores the total combined with its
            /// own aggregate and advances the owner; otherwise both start from the cell's own
            /// aggregate.
            /// </summary>
            public static void CombineCellRunningValues(
                RegionCompiler.TablixEvalScope ctx,
                IEnumerable<RegionCompiler.CellAggregateKey> cellRunningValues)
            {
                foreach (RegionCompiler.CellAggregateKey cellRunningValue in cellRunningValues)
                {
                    RegionCompiler.EvalScope owner = (RegionCompiler.EvalScope)null;
                    if (cellRunningValue.RowScopeDistance > -1)
                        owner = RegionCompiler.RunningValueHelper.Ancestor(ctx.Parent, cellRunningValue.RowScopeDistance);
                    if (cellRunningValue.ColScopeDistance > -1)
                        owner = RegionCompiler.RunningValueHelper.Ancestor((RegionCompiler.EvalScope)ctx.Column, cellRunningValue.ColScopeDistance);
                    if (owner == null)
                        owner = RegionCompiler.RunningValueHelper.FindOutermostTablix((RegionCompiler.EvalScope)ctx);
                    if (owner.RunningValues.ScopeCellRunningValues.ContainsKey(cellRunningValue))
                    {
                        RegionCompiler.CellKey key = new RegionCompiler.CellKey(cellRunningValue);
                        // If the same call appears twice in one cell, the second key finds the
                        // owner already updated and the cell already set, and is skipped instead
                        // of being counted twice.
                        if (!ctx.RunningValues.CellRunningValues.ContainsKey(key))
                        {
                            Aggregate b = owner.RunningValues.ScopeCellRunningValues[cellRunningValue].Combine(ref ctx.Scope.Values[cellRunningValue.Index]);
                            ctx.RunningValues.CellRunningValues.Add(key, b);
                            owner.RunningValues.ScopeCellRunningValues[cellRunningValue] = b;
                        }
                    }
                    else
                    {
                        Aggregate aggregate = ctx.Scope.Values[cellRunningValue.Index];
                        ctx.RunningValues.CellRunningValues.Add(new RegionCompiler.CellKey(cellRunningValue), aggregate);
                        owner.RunningValues.ScopeCellRunningValues.Add(cellRunningValue, aggregate);
                    }
                }
            }

            /// <summary>
            /// Walks all ancestors, excluding scope itself, and keeps the last tablix region seen,
            /// which is the outermost one. It returns null when none is found.
            /// </summary>
            private static RegionCompiler.EvalScope FindOutermostTablix(RegionCompiler.EvalScope scope)
            {
                RegionCompiler.EvalScope result = (RegionCompiler.EvalScope)null;
                RegionCompiler.EvalScope current = scope;
                while (current.Parent != null)
                {
                    current = current.Parent;
                    if (current.Region is DataTree<Aggregate>.Tablix)
                        result = current;
                }
                return result;
            }

            /// <summary>
            /// Moves up distance parents; distance 0 returns scope itself.
            /// </summary>
            private static RegionCompiler.EvalScope Ancestor(RegionCompiler.EvalScope scope, int distance)
            {
                RegionCompiler.EvalScope current = scope;
                for (int index = 0; index < distance; ++index)
                    current = current.Parent;
                return current;
            }
        }

        /// <summary>
        /// Identifies one cell running value. Struct equality compares every field, so the cell's
        /// Row, Column and tablix Name keep totals for different body cells apart in owner
        /// dictionaries.
        /// </summary>
        private struct CellAggregateKey
        {
            public readonly int Index;
            public readonly int RowScopeDistance;
            public readonly int ColScopeDistance;
            public readonly int Row;
            public readonly int Column;
            public readonly string Name;

            public CellAggregateKey(int index, int rowScopeDistance, int colScopeDistance, int row, int col, string name)
            {
                this.Index = index;
                this.RowScopeDistance = rowScopeDistance;
                this.ColScopeDistance = colScopeDistance;
                this.Row = row;
                this.Column = col;
                this.Name = name;
            }
        }

        /// <summary>
        /// Key of a cell's own running value. Row and Column hold the row and column scope
        /// distances, not cell positions, so this key is unique only within one cell.
        /// </summary>
        private struct CellKey
        {
            public int Index;
            public int Row;
            public int Column;

            public CellKey(int index, int row, int col)
            {
                this.Index = index;
                this.Row = row;
                this.Column = col;
            }

            public CellKey(RegionCompiler.CellAggregateKey scopeCellAggregateKey)
            {
                this.Index = scopeCellAggregateKey.Index;
                this.Row = scopeCellAggregateKey.RowScopeDistance;
                this.Column = scopeCellAggregateKey.ColScopeDistance;
            }
        }

        /// <summary>
        /// Lazily cached delegates bound to the shared Instance15 object, so helper lambdas are not
        /// re-created on every call.
        /// </summary>
        [Serializable]
        private sealed class DelegateCache
        {
            public static readonly RegionCompiler.DelegateCache Instance15 = new RegionCompiler.DelegateCache();
            public static Func<RegionCompiler.EvalScope, RegionCompiler.EvalScope> parentSelector;
            public static Func<RegionCompiler.EvalScope, DataTree<Aggregate>.DataRegion> regionSelector;
            public static Func<SlicerState, string> slicerKeySelector;
            public static Func<SlicerState, Variant> slicerValueSelector;
            public static Func<SortKey, bool> unscopedSortFilter;
            public static Func<DataTree<Aggregate>.Scope, DataTree<Aggregate>.Scope> scopeSelector;
            public static Func<KeyValuePair<int, DataTree<Aggregate>.Scope>, DataTree<Aggregate>.Scope> pairScopeSelector;
            public static Func<KeyValuePair<int, DataTree<Aggregate>.Scope>, int> pairKeySelector;
            public static Func<Sort, ExpressionInfo> sortExpressionSelector;
            public static Func<object, Variant> toVariantSelector;
            public static RegionCompiler.ScopeFn2 emptyScopeFn;
            public static Func<Eval.EvalFn, RegionCompiler.EvalScope, object> evalInvoker;
            public static Func<Func<RegionCompiler.EvalScope, DataTree<Aggregate>.DataRegion, DataTree<object>.DataRegion>, DataTree<Aggregate>.DataRegion, RegionCompiler.EvalScope, DataTree<object>.DataRegion> regionApplier;
            public static Func<ExpressionInfo, int> evalIndexSelector;
            public static Converter<ExpressionInfo, int> indexConverter;
            public static Func<ExpressionInfo, int> valueIndexSelector;
            public static Func<RegionCompiler.MemberNode, bool> leafFilter;
            public static Func<RegionCompiler.MemberNode, IEnumerable<RegionCompiler.MemberNode>> memberChildrenSelector;
            public static Func<RegionCompiler.MemberNode, bool> leafRowFilter;
            public static Func<RegionCompiler.MemberNode, IEnumerable<RegionCompiler.MemberNode>> rowChildrenSelector;
            public static Converter<RegionCompiler.MemberNode, DataTree<object>.TablixMember> columnMemberConverter;
            public static Converter<RegionCompiler.MemberNode, DataTree<object>.TablixMember> rowMemberConverter;
            public static Func<SortKey, bool> unscopedSortMemberFilter;
            public static Func<DataTree<Aggregate>.TablixMember, DataTree<Aggregate>.Scope> headerScopeSelector;
            public static Func<KeyValuePair<int, DataTree<Aggregate>.TablixMember>, DataTree<Aggregate>.TablixMember> pairMemberSelector;
            public static Converter<KeyValuePair<int, DataTree<Aggregate>.TablixMember>, int> pairMemberKeySelector;
            public static Func<RegionCompiler.TablixEvalScope, ScopeMemberPair<RegionCompiler.TablixEvalScope, DataTree<Aggregate>.TablixMember>> memberIdPairSelector;

            public DelegateCache()
            {
            }

            internal RegionCompiler.EvalScope ParentOf(RegionCompiler.EvalScope scope)
            {
                return scope.Parent;
            }

            internal DataTree<Aggregate>.DataRegion RegionOf(RegionCompiler.EvalScope scope)
            {
                return scope.Region;
            }

            internal string SlicerKeyName(SlicerState slicer)
            {
                return slicer.Key.Name;
            }

            internal Variant SlicerValue(SlicerState slicer)
            {
                return slicer.Value;
            }

            /// <summary>
            /// A sort key with no scope name, used for detail lists.
            /// </summary>
            internal bool IsUnscopedSort(SortKey sortKey)
            {
                return string.IsNullOrEmpty(sortKey.SortExpressionScope);
            }

            internal DataTree<Aggregate>.Scope Identity(DataTree<Aggregate>.Scope scope)
            {
                return scope;
            }

            internal DataTree<Aggregate>.Scope PairScope(KeyValuePair<int, DataTree<Aggregate>.Scope> pair)
            {
                return pair.Value;
            }

            internal int PairKey(KeyValuePair<int, DataTree<Aggregate>.Scope> pair)
            {
                return pair.Key;
            }

            internal ExpressionInfo SortExpression(Sort sort)
            {
                return sort.Expression;
            }

            internal Variant ToVariant(object value)
            {
                return Variant.FromObject(value);
            }

            /// <summary>
            /// Output scope for empty content: null values, with the source scope's Id kept.
            /// </summary>
            internal DataTree<object>.Scope EmptyScope(RegionCompiler.EvalScope scope)
            {
                return new DataTree<object>.Scope((object[])null, scope.Scope.Id);
            }

            /// <summary>
            /// Evaluates a compiled field on the scope and converts the Variant to a plain object
            /// for the output tree.
            /// </summary>
            internal object InvokeToObject(Eval.EvalFn fn, RegionCompiler.EvalScope scope)
            {
                return fn(scope).ToObject();
            }

            internal DataTree<object>.DataRegion ApplyRegionFn(
                Func<RegionCompiler.EvalScope, DataTree<Aggregate>.DataRegion, DataTree<object>.DataRegion> fn,
                DataTree<Aggregate>.DataRegion region,
                RegionCompiler.EvalScope scope)
            {
                return fn(scope, region);
            }

            /// <summary>
            /// Evaluates a constant argument and converts it with Convert.ToInt32 under the
            /// invariant culture. A value of 3.5 becomes 4 and 2.5 becomes 2, by banker's rounding.
            /// </summary>
            internal int EvalIndex(ExpressionInfo expression)
            {
                return Convert.ToInt32(expression.EvalConst(false), (IFormatProvider)CultureInfo.InvariantCulture);
            }

            internal int EvalIndexCell(ExpressionInfo expression)
            {
                return Convert.ToInt32(expression.EvalConst(false), (IFormatProvider)CultureInfo.InvariantCulture);
            }

            internal int EvalIndexScope(ExpressionInfo expression)
            {
                return Convert.ToInt32(expression.EvalConst(false), (IFormatProvider)CultureInfo.InvariantCulture);
            }

            internal bool IsLeafNode(RegionCompiler.MemberNode node)
            {
                return node.IsLeaf;
            }

            internal IEnumerable<RegionCompiler.MemberNode> MemberChildren(RegionCompiler.MemberNode node)
            {
                return node.Members;
            }

            internal bool IsLeafRow(RegionCompiler.MemberNode node)
            {
                return node.IsLeaf;
            }

            internal IEnumerable<RegionCompiler.MemberNode> RowChildren(RegionCompiler.MemberNode node)
            {
                return node.Members;
            }

            internal DataTree<object>.TablixMember ToColumnMember(RegionCompiler.MemberNode node)
            {
                return node.MakeMember();
            }

            internal DataTree<object>.TablixMember ToRowMember(RegionCompiler.MemberNode node)
            {
                return node.MakeMember();
            }

            internal bool IsUnscopedSortMember(SortKey sortKey)
            {
                return string.IsNullOrEmpty(sortKey.SortExpressionScope);
            }

            internal DataTree<Aggregate>.Scope HeaderScope(DataTree<Aggregate>.TablixMember member)
            {
                return member.Header;
            }

            internal DataTree<Aggregate>.TablixMember PairMember(KeyValuePair<int, DataTree<Aggregate>.TablixMember> pair)
            {
                return pair.Value;
            }

            internal int PairMemberKey(KeyValuePair<int, DataTree<Aggregate>.TablixMember> pair)
            {
                return pair.Key;
            }

            internal ScopeMemberPair<RegionCompiler.TablixEvalScope, DataTree<Aggregate>.TablixMember> MakeIdPair(RegionCompiler.TablixEvalScope scope)
            {
                return new ScopeMemberPair<RegionCompiler.TablixEvalScope, DataTree<Aggregate>.TablixMember>(scope, scope.Member);
            }
        }

        /// <summary>
        /// Compiled pieces of one list definition plus lazily cached delegates. BuildList is the
        /// list's RegionFn2.
        /// </summary>
        private sealed class ListCompileState
        {
            public RegionCompiler.ScopeFn2 scopeFn;
            public RegionCompiler owner;
            public bool isDetail;
            public List original;
            public List def;
            public GroupLevels.LevelFn<DataTree<Aggregate>.Scope> levelFn;
            public RegionCompiler.CompileContext2 itemCompileContext;
            public RowFilterFn<RegionCompiler.EvalScope> filterFn;
            public SortFn<RegionCompiler.EvalScope> sortFn;
            public RegionCompiler.ScopeFn2 itemFn;
            public Func<SortKey, bool> groupSortFilter;
            public Func<RegionCompiler.EvalScope, DataTree<object>.Scope> itemScopeSelector;

            public ListCompileState()
            {
            }

            /// <summary>
            /// Evaluates the list's content now and leaves its items to a factory, so the groups
            /// are scoped, filtered and sorted only when the items are first read.
            /// </summary>
            internal DataTree<object>.DataRegion BuildList(RegionCompiler.EvalScope scope)
            {
                RegionCompiler.ListItemsBuilder builder = new RegionCompiler.ListItemsBuilder();
                builder.state = this;
                builder.ctx = scope;
                builder.list = (DataTree<Aggregate>.List)builder.ctx.Region;
                return (DataTree<object>.DataRegion)new DataTree<object>.List(this.scopeFn(builder.ctx), new Func<IReadOnlyList<DataTree<object>.Scope>>(builder.GetItems), builder.list.Name);
            }

            /// <summary>
            /// Keeps interactive sort keys whose scope name equals the list's group name. Only
            /// grouped (non-detail) lists use it.
            /// </summary>
            internal bool IsGroupSort(SortKey sortKey)
            {
                return sortKey.SortExpressionScope == this.def.Group.Name;
            }

            internal DataTree<object>.Scope BuildItemScope(RegionCompiler.EvalScope scope)
            {
                return this.itemFn(scope);
            }
        }

        private sealed class ListItemsBuilder
        {
            public DataTree<Aggregate>.List list;
            public RegionCompiler.EvalScope ctx;
            public RegionCompiler.ListCompileState state;

            public ListItemsBuilder()
            {
            }

            /// <summary>
            /// Builds the list's items in a fixed order: interactive sort, then the
            /// recursive-hierarchy level function, then scope creation with Previous links, then
            /// the compiled filter, then the compiled sort, and finally lazy memoized evaluation of
            /// each item's content. Because interactive sort runs before levelFn, the hierarchy is
            /// laid out over the sorted groups.
            /// </summary>
            internal IReadOnlyList<DataTree<object>.Scope> GetItems()
            {
                IReadOnlyList<DataTree<Aggregate>.Scope> groups = this.list.Groups;
                int[] levels = (int[])null;
                if (this.state.owner.interactiveSort != null)
                {
                    SortKey[] sortKeys = this.ctx.GetSort(this.state.owner.interactiveSort, this.state.original.GroupContent);
                    // Detail lists take only keys without a scope name; grouped lists take keys
                    // named for their group.
                    if (sortKeys != null)
                        groups = this.state.isDetail ? ReadOnlyListExtensions.ToReadOnlyList<DataTree<Aggregate>.Scope>(SortKey.Apply(((IEnumerable<DataTree<Aggregate>.Scope>)groups).ToArray<DataTree<Aggregate>.Scope>(), ((IEnumerable<SortKey>)sortKeys).Where<SortKey>(RegionCompiler.DelegateCache.unscopedSortFilter ?? (RegionCompiler.DelegateCache.unscopedSortFilter = new Func<SortKey, bool>(RegionCompiler.DelegateCache.Instance15.IsUnscopedSort))).ToArray<SortKey>())) : ReadOnlyListExtensions.ToReadOnlyList<DataTree<Aggregate>.Scope>(SortKey.Apply(((IEnumerable<DataTree<Aggregate>.Scope>)groups).ToArray<DataTree<Aggregate>.Scope>(), ((IEnumerable<SortKey>)sortKeys).Where<SortKey>(this.state.groupSortFilter ?? (this.state.groupSortFilter = new Func<SortKey, bool>(this.state.IsGroupSort))).ToArray<SortKey>()));
                }
                if (this.state.levelFn != null)
                {
                    // The level function returns pairs of level and group. Groups and levels are
                    // both taken from the same materialised list, so levels[i] belongs to
                    // groups[i].
                    List<KeyValuePair<int, DataTree<Aggregate>.Scope>> pairs = this.state.levelFn(groups, RegionCompiler.DelegateCache.scopeSelector ?? (RegionCompiler.DelegateCache.scopeSelector = new Func<DataTree<Aggregate>.Scope, DataTree<Aggregate>.Scope>(RegionCompiler.DelegateCache.Instance15.Identity))).ToList<KeyValuePair<int, DataTree<Aggregate>.Scope>>();
                    groups = pairs.Select<KeyValuePair<int, DataTree<Aggregate>.Scope>, DataTree<Aggregate>.Scope>(RegionCompiler.DelegateCache.pairScopeSelector ?? (RegionCompiler.DelegateCache.pairScopeSelector = new Func<KeyValuePair<int, DataTree<Aggregate>.Scope>, DataTree<Aggregate>.Scope>(RegionCompiler.DelegateCache.Instance15.PairScope))).Memoize<DataTree<Aggregate>.Scope>();
                    levels = pairs.Select<KeyValuePair<int, DataTree<Aggregate>.Scope>, int>(RegionCompiler.DelegateCache.pairKeySelector ?? (RegionCompiler.DelegateCache.pairKeySelector = new Func<KeyValuePair<int, DataTree<Aggregate>.Scope>, int>(RegionCompiler.DelegateCache.Instance15.PairKey))).ToArray<int>();
                }
                IEnumerable<RegionCompiler.EvalScope> items = RegionCompiler.EnumerateItems(this.ctx, groups, levels, this.state.itemCompileContext);
                items = this.state.sortFn(this.state.filterFn(items));
                return items.Select<RegionCompiler.EvalScope, DataTree<object>.Scope>(this.state.itemScopeSelector ?? (this.state.itemScopeSelector = new Func<RegionCompiler.EvalScope, DataTree<object>.Scope>(this.state.BuildItemScope))).Memoize<DataTree<object>.Scope>();
            }
        }

        /// <summary>
        /// Groups and levels shared by all cursors of one enumeration, so each item's descendant
        /// lookup reads the same arrays.
        /// </summary>
        private sealed class ScopeSequence
        {
            public IReadOnlyList<DataTree<Aggregate>.Scope> items;
            public int[] levels;

            public ScopeSequence()
            {
            }
        }

        private sealed class ScopeSequenceCursor
        {
            public int index;
            public RegionCompiler.ScopeSequence sequence;

            public ScopeSequenceCursor()
            {
            }

            /// <summary>
            /// Returns the descendants of the item at this cursor's position.
            /// </summary>
            internal IEnumerable<DataTree<Aggregate>.Scope> GetScopes()
            {
                return RegionCompiler.EnumerateDescendants(this.sequence.items, this.sequence.levels, this.index);
            }
        }

        private sealed class SubreportCompileState
        {
            public RegionCompiler.ScopeFn2 scopeFn;
            public Subreport def;
            public RegionCompiler owner;
            public RegionCompiler.RegionFn2 reportFn;

            public SubreportCompileState()
            {
            }

            /// <summary>
            /// Evaluates the subreport's own content in the host scope. If the data region has a
            /// group, it binds each parameter by evaluating its expression in the host scope,
            /// creates a report context and runs the compiled report over a list wrapping only the
            /// first group. That root has no parent, so host slicers and running values do not
            /// reach it. The output holds that result's scope as its single item, or null when
            /// there is no group.
            /// </summary>
            internal DataTree<object>.DataRegion BuildSubreport(RegionCompiler.EvalScope scope)
            {
                RegionCompiler.SubreportParamBinder binder = new RegionCompiler.SubreportParamBinder();
                binder.ctx = scope;
                DataTree<Aggregate>.List list = (DataTree<Aggregate>.List)binder.ctx.Region;
                DataTree<object>.Scope scope1 = this.scopeFn(binder.ctx);
                DataTree<object>.Scope[] scopes = (DataTree<object>.Scope[])null;
                DataTree<Aggregate>.Scope scope2 = ((IEnumerable<DataTree<Aggregate>.Scope>)list.Groups).FirstOrDefault<DataTree<Aggregate>.Scope>();
                if (scope2 != null)
                {
                    DataParameter[] parameters = Array.ConvertAll<Parameter, DataParameter>(this.def.Parameters, new Converter<Parameter, DataParameter>(binder.ToDataParameter));
                    ReportContext reportContext = this.owner.makeContext(this.def.Report, parameters);
                    DataTree<object>.DataRegion dataRegion = this.reportFn(RegionCompiler.EvalScope.CreateInstance((DataTree<Aggregate>.DataRegion)new DataTree<Aggregate>.List(scope2, (DataTree<Aggregate>.Scope[])null, (string)null), (RegionCompiler.EvalScope)null, (RegionCompiler.EvalScope)null, reportContext.ExpressionContext, (HashSet<int>)null, (Dictionary<string, Variant>)null, (HashSet<int>)null));
                    scopes = new DataTree<object>.Scope[1]
                    {
                        dataRegion.Scope
                    };
                }
                return (DataTree<object>.DataRegion)new DataTree<object>.List(scope1, scopes, binder.ctx.Region.Name);
            }
        }

        private sealed class SubreportParamBinder
        {
            public RegionCompiler.EvalScope ctx;

            public SubreportParamBinder()
            {
            }

            /// <summary>
            /// Compiles the parameter expression on every call and evaluates it in the host scope,
            /// converting the Variant to an object.
            /// </summary>
            internal DataParameter ToDataParameter(Parameter parameter)
            {
                return new DataParameter(parameter.Name, Eval.Compile(parameter.Value, (Eval.CompileContext)null)(this.ctx).ToObject());
            }
        }

        private sealed class EmptyListBuilder
        {
            public RegionCompiler.ScopeFn2 scopeFn;

            public EmptyListBuilder()
            {
            }

            /// <summary>
            /// Output for region kinds without items: evaluated content and an empty item array,
            /// named after the region.
            /// </summary>
            internal DataTree<object>.DataRegion BuildRegion(RegionCompiler.EvalScope scope)
            {
                return (DataTree<object>.DataRegion)new DataTree<object>.List(this.scopeFn(scope), new DataTree<object>.Scope[0], scope.Region.Name);
            }
        }

        private sealed class ExpressionFnFactory
        {
            public RegionCompiler owner;
            public RegionCompiler.CompileContext2 compileContext;

            public ExpressionFnFactory()
            {
            }

            /// <summary>
            /// Callback handed to FilterBuilder.Make; compiles a filter's expressions in the
            /// captured context.
            /// </summary>
            internal FilterBuilder.EvalFn<RegionCompiler.EvalScope> CompileFilterFn(ExpressionInfo[] expressions)
            {
                return this.owner.CompileValues(this.compileContext, (IEnumerable<ExpressionInfo>)expressions);
            }
        }

        private sealed class ValueListBuilder
        {
            public RegionCompiler.ScopeFn2 scopeFn;

            public ValueListBuilder()
            {
            }

            /// <summary>
            /// Runs the compiled scope and converts each field value back to a Variant, so filter
            /// and sort evaluators yield one Variant per expression in order.
            /// </summary>
            internal Variant[] EvaluateValues(RegionCompiler.EvalScope scope)
            {
                return ((IEnumerable<object>)this.scopeFn(scope).Values).Select<object, Variant>(RegionCompiler.DelegateCache.toVariantSelector ?? (RegionCompiler.DelegateCache.toVariantSelector = new Func<object, Variant>(RegionCompiler.DelegateCache.Instance15.ToVariant))).ToArray<Variant>();
            }
        }

        /// <summary>
        /// Compiled fields and nested region functions of one Content, with the context and cell
        /// key list they were compiled against.
        /// </summary>
        private sealed class ScopeCompileState
        {
            public RegionCompiler.CompileContext2 compileContext;
            public List<RegionCompiler.CellAggregateKey> cellRunningValues;
            public RegionCompiler owner;
            public Eval.EvalFn[] fieldFns;
            public Func<RegionCompiler.EvalScope, DataTree<Aggregate>.DataRegion, DataTree<object>.DataRegion>[] regionFns;

            public ScopeCompileState()
            {
            }

            internal Eval.EvalFn CompileField(ExpressionInfo expression)
            {
                return RegionCompiler.CompileExpression(this.compileContext, expression, (IList<RegionCompiler.CellAggregateKey>)this.cellRunningValues);
            }

            /// <summary>
            /// Compiles a nested region in a fresh child context. At run time RegionBinder creates
            /// the region scope using the enclosing context's ScopeRunningValues and the child
            /// context's RunningValues.
            /// </summary>
            internal Func<RegionCompiler.EvalScope, DataTree<Aggregate>.DataRegion, DataTree<object>.DataRegion> CompileRegionFn(Region def, Region original)
            {
                RegionCompiler.RegionBinder binder = new RegionCompiler.RegionBinder();
                binder.owner = this;
                binder.context = new RegionCompiler.CompileContext2(this.compileContext);
                binder.regionFn = this.owner.CompileRegion(binder.context, def, original);
                return new Func<RegionCompiler.EvalScope, DataTree<Aggregate>.DataRegion, DataTree<object>.DataRegion>(binder.Invoke2);
            }

            /// <summary>
            /// Produces an output scope. The first scope of a sibling chain adds, for each
            /// running-value index of this context not yet stored, its own aggregate as the
            /// starting value. Fields are then evaluated at once and in order, while nested regions
            /// are built only when read.
            /// </summary>
            internal DataTree<object>.Scope BuildScope(RegionCompiler.EvalScope scope)
            {
                RegionCompiler.RegionArrayBuilder builder = new RegionCompiler.RegionArrayBuilder();
                builder.owner = this;
                builder.ctx = scope;
                if (builder.ctx.Previous == null)
                {
                    foreach (int index in this.compileContext.RunningValues)
                    {
                        Aggregate aggregate = builder.ctx.Scope.Values[index];
                        // The ContainsKey check skips indexes that the constructors already
                        // seeded, so Add never meets a duplicate key.
                        if (!builder.ctx.RunningValues.RunningValues.ContainsKey(index))
                            builder.ctx.RunningValues.RunningValues.Add(index, aggregate);
                    }
                }
                return new DataTree<object>.Scope(ArrayExtensions.ConvertArray<Eval.EvalFn, RegionCompiler.EvalScope, object>(this.fieldFns, builder.ctx, RegionCompiler.DelegateCache.evalInvoker ?? (RegionCompiler.DelegateCache.evalInvoker = new Func<Eval.EvalFn, RegionCompiler.EvalScope, object>(RegionCompiler.DelegateCache.Instance15.InvokeToObject))), new Func<DataTree<object>.DataRegion[]>(builder.BuildRegions), builder.ctx.Scope.Id);
            }
        }

        private sealed class RegionBinder
        {
            public RegionCompiler.RegionFn2 regionFn;
            public RegionCompiler.CompileContext2 context;
            public RegionCompiler.ScopeCompileState owner;

            public RegionBinder()
            {
            }

            /// <summary>
            /// Creates the nested region's scope under the parent scope and runs the compiled
            /// region on it. Passing both index sets lets CreateInstance enable running values only
            /// when one of them is non-empty.
            /// </summary>
            internal DataTree<object>.DataRegion Invoke2(RegionCompiler.EvalScope parent, DataTree<Aggregate>.DataRegion region)
            {
                return this.regionFn(RegionCompiler.EvalScope.CreateInstance(region, parent, (RegionCompiler.EvalScope)null, (IExpressionContext)null, this.owner.compileContext.ScopeRunningValues, (Dictionary<string, Variant>)null, this.context.RunningValues));
            }
        }

        private sealed class RegionArrayBuilder
        {
            public RegionCompiler.EvalScope ctx;
            public RegionCompiler.ScopeCompileState owner;

            public RegionArrayBuilder()
            {
            }

            /// <summary>
            /// Pairs each compiled region function with the aggregated region at the same position
            /// and evaluates it under this scope.
            /// </summary>
            internal DataTree<object>.DataRegion[] BuildRegions()
            {
                return ArrayExtensions.ZipToArray<Func<RegionCompiler.EvalScope, DataTree<Aggregate>.DataRegion, DataTree<object>.DataRegion>, DataTree<Aggregate>.DataRegion, RegionCompiler.EvalScope, DataTree<object>.DataRegion>(this.owner.regionFns, this.ctx.Scope.Regions, this.ctx, RegionCompiler.DelegateCache.regionApplier ?? (RegionCompiler.DelegateCache.regionApplier = new Func<Func<RegionCompiler.EvalScope, DataTree<Aggregate>.DataRegion, DataTree<object>.DataRegion>, DataTree<Aggregate>.DataRegion, RegionCompiler.EvalScope, DataTree<object>.DataRegion>(RegionCompiler.DelegateCache.Instance15.ApplyRegionFn)));
            }
        }

        private sealed class CellScopeBuilder
        {
            public List<RegionCompiler.CellAggregateKey> runningValues;
            public RegionCompiler.ScopeFn2 scopeFn;

            public CellScopeBuilder()
            {
            }

            /// <summary>
            /// Cell running values must be updated before the fields run, because
            /// GetCellRunningValue reads this cell's CellRunningValues. The cast requires a tablix
            /// cell scope.
            /// </summary>
            internal DataTree<object>.Scope BuildScope(RegionCompiler.EvalScope scope)
            {
                RegionCompiler.RunningValueHelper.CombineCellRunningValues((RegionCompiler.TablixEvalScope)scope, (IEnumerable<RegionCompiler.CellAggregateKey>)this.runningValues);
                return this.scopeFn(scope);
            }
        }

        private sealed class TablixCompileState
        {
            public RegionCompiler owner;
            public RegionCompiler.CompileContext2 compileContext;
            public Tablix def;
            public RegionCompiler.ScopeFn2 scopeFn;
            public RegionCompiler.MemberFn2[] columnFns;
            public RegionCompiler.MemberFn2[] rowFns;
            public RegionCompiler.ScopeFn2[][] bodyFns;

            public TablixCompileState()
            {
            }

            /// <summary>
            /// Compiles every cell of one body row; ZipEx supplies the column position of each
            /// cell.
            /// </summary>
            internal RegionCompiler.ScopeFn2[] CompileRow(int row, TablixRow def, TablixRow original)
            {
                RegionCompiler.CellCompileFactory factory = new RegionCompiler.CellCompileFactory();
                factory.owner = this;
                factory.i = row;
                return ((IEnumerable<Content>)def.Cells).ZipEx<Content, Content, RegionCompiler.ScopeFn2>((IEnumerable<Content>)original.Cells, new Func<int, Content, Content, RegionCompiler.ScopeFn2>(factory.CompileCell)).ToArray<RegionCompiler.ScopeFn2>();
            }

            /// <summary>
            /// Builds the output tablix. The leaf getters wrap delegates that read columnMembers
            /// and rowMembers only when called, so they can be created while those arrays are still
            /// null; leaf ids are computed later through the id functions. The tablix content is
            /// evaluated first, then every top-level member node, and body rows are left to
            /// BuildRows.
            /// </summary>
            internal DataTree<object>.DataRegion BuildTablix(RegionCompiler.EvalScope scope)
            {
                RegionCompiler.TablixBuildState builder = new RegionCompiler.TablixBuildState();
                builder.owner = this;
                builder.ctx = scope;
                builder.columnMembers = (RegionCompiler.MemberNode[])null;
                builder.rowMembers = (RegionCompiler.MemberNode[])null;
                builder.getColumnLeafs = LeafHelpers.GetLeafsFn<RegionCompiler.MemberNode>(new Func<IEnumerable<RegionCompiler.MemberNode>>(builder.ColumnMembers), RegionCompiler.DelegateCache.leafFilter ?? (RegionCompiler.DelegateCache.leafFilter = new Func<RegionCompiler.MemberNode, bool>(RegionCompiler.DelegateCache.Instance15.IsLeafNode)), RegionCompiler.DelegateCache.memberChildrenSelector ?? (RegionCompiler.DelegateCache.memberChildrenSelector = new Func<RegionCompiler.MemberNode, IEnumerable<RegionCompiler.MemberNode>>(RegionCompiler.DelegateCache.Instance15.MemberChildren)), false);
                builder.getRowLeafs = LeafHelpers.GetLeafsFn<RegionCompiler.MemberNode>(new Func<IEnumerable<RegionCompiler.MemberNode>>(builder.RowMembers), RegionCompiler.DelegateCache.leafRowFilter ?? (RegionCompiler.DelegateCache.leafRowFilter = new Func<RegionCompiler.MemberNode, bool>(RegionCompiler.DelegateCache.Instance15.IsLeafRow)), RegionCompiler.DelegateCache.rowChildrenSelector ?? (RegionCompiler.DelegateCache.rowChildrenSelector = new Func<RegionCompiler.MemberNode, IEnumerable<RegionCompiler.MemberNode>>(RegionCompiler.DelegateCache.Instance15.RowChildren)), true);
                builder.columnIdFn = LeafHelpers.MakeIdFn<RegionCompiler.MemberNode>(builder.getColumnLeafs);
                builder.rowIdFn = LeafHelpers.MakeIdFn<RegionCompiler.MemberNode>(builder.getRowLeafs);
                builder.tablix = (DataTree<Aggregate>.Tablix)builder.ctx.Region;
                DataTree<object>.Scope tablixScope = this.scopeFn(builder.ctx);
                // Each top-level definition is paired with the aggregated member at the same
                // position and given its own member scope under the tablix scope.
                builder.columnMembers = ((IEnumerable<RegionCompiler.MemberFn2>)this.columnFns).ZipEx<RegionCompiler.MemberFn2, DataTree<Aggregate>.TablixMember, RegionCompiler.MemberNode>((IEnumerable<DataTree<Aggregate>.TablixMember>)builder.tablix.ColumnMembers, new Func<RegionCompiler.MemberFn2, DataTree<Aggregate>.TablixMember, RegionCompiler.MemberNode>(builder.ColumnMemberWithId)).ToArray<RegionCompiler.MemberNode>();
                builder.rowMembers = ((IEnumerable<RegionCompiler.MemberFn2>)this.rowFns).ZipEx<RegionCompiler.MemberFn2, DataTree<Aggregate>.TablixMember, RegionCompiler.MemberNode>((IEnumerable<DataTree<Aggregate>.TablixMember>)builder.tablix.RowMembers, new Func<RegionCompiler.MemberFn2, DataTree<Aggregate>.TablixMember, RegionCompiler.MemberNode>(builder.RowMemberWithId)).ToArray<RegionCompiler.MemberNode>();
                Converter<RegionCompiler.MemberNode, DataTree<object>.TablixMember> converter1 = RegionCompiler.DelegateCache.columnMemberConverter ?? (RegionCompiler.DelegateCache.columnMemberConverter = new Converter<RegionCompiler.MemberNode, DataTree<object>.TablixMember>(RegionCompiler.DelegateCache.Instance15.ToColumnMember));
                Converter<RegionCompiler.MemberNode, DataTree<object>.TablixMember> converter2 = RegionCompiler.DelegateCache.rowMemberConverter ?? (RegionCompiler.DelegateCache.rowMemberConverter = new Converter<RegionCompiler.MemberNode, DataTree<object>.TablixMember>(RegionCompiler.DelegateCache.Instance15.ToRowMember));
                return (DataTree<object>.DataRegion)new DataTree<object>.Tablix(tablixScope, Array.ConvertAll<RegionCompiler.MemberNode, DataTree<object>.TablixMember>(builder.columnMembers, converter1), Array.ConvertAll<RegionCompiler.MemberNode, DataTree<object>.TablixMember>(builder.rowMembers, converter2), new Func<IEnumerable<DataTree<object>.TablixRow>>(builder.BuildRows), this.def.Name);
            }
        }

        private sealed class CellCompileFactory
        {
            public int i;
            public RegionCompiler.TablixCompileState owner;

            public CellCompileFactory()
            {
            }

            /// <summary>
            /// Gives the cell a child context carrying its row and column positions in the
            /// definition, the tablix's context and the tablix name, which CollectRunningValues
            /// stores in each CellAggregateKey.
            /// </summary>
            internal RegionCompiler.ScopeFn2 CompileCell(int column, Content def, Content original)
            {
                return this.owner.owner.CompileCell(new RegionCompiler.CompileContext2(this.owner.compileContext)
                {
                    Row = this.i,
                    Column = column,
                    Tablix = this.owner.compileContext,
                    Name = this.owner.def.Name
                }, def, original);
            }
        }

        /// <summary>
        /// Per-evaluation state of one tablix: member node arrays, leaf getters and id functions,
        /// and the aggregated tablix they read from.
        /// </summary>
        private sealed class TablixBuildState
        {
            public RegionCompiler.MemberNode[] columnMembers;
            public RegionCompiler.MemberNode[] rowMembers;
            public RegionCompiler.EvalScope ctx;
            public LeafHelpers.MemberIdFn<RegionCompiler.MemberNode> columnIdFn;
            public LeafHelpers.MemberIdFn<RegionCompiler.MemberNode> rowIdFn;
            public Func<IEnumerable<RegionCompiler.MemberNode>> getColumnLeafs;
            public Func<IEnumerable<RegionCompiler.MemberNode>> getRowLeafs;
            public DataTree<Aggregate>.Tablix tablix;
            public RegionCompiler.TablixCompileState owner;

            public TablixBuildState()
            {
            }

            internal IEnumerable<RegionCompiler.MemberNode> ColumnMembers()
            {
                return (IEnumerable<RegionCompiler.MemberNode>)this.columnMembers;
            }

            internal IEnumerable<RegionCompiler.MemberNode> RowMembers()
            {
                return (IEnumerable<RegionCompiler.MemberNode>)this.rowMembers;
            }

            /// <summary>
            /// Top-level members get no previous sibling, so running values do not chain between
            /// top-level column members.
            /// </summary>
            internal RegionCompiler.MemberNode ColumnMemberWithId(RegionCompiler.MemberFn2 memberFn, DataTree<Aggregate>.TablixMember member)
            {
                return memberFn(RegionCompiler.EvalScope.CreateInstance(member, this.ctx, (RegionCompiler.EvalScope)null), this.columnIdFn);
            }

            internal RegionCompiler.MemberNode RowMemberWithId(RegionCompiler.MemberFn2 memberFn, DataTree<Aggregate>.TablixMember member)
            {
                return memberFn(RegionCompiler.EvalScope.CreateInstance(member, this.ctx, (RegionCompiler.EvalScope)null), this.rowIdFn);
            }

            /// <summary>
            /// Column leaves are listed once and reused for every row, while rows are built lazily,
            /// one per row leaf.
            /// </summary>
            internal IEnumerable<DataTree<object>.TablixRow> BuildRows()
            {
                RegionCompiler.TablixRowBuilder builder = new RegionCompiler.TablixRowBuilder();
                builder.owner = this;
                builder.columnLeafs = this.getColumnLeafs().ToList<RegionCompiler.MemberNode>();
                return this.getRowLeafs().Select<RegionCompiler.MemberNode, DataTree<object>.TablixRow>(new Func<RegionCompiler.MemberNode, DataTree<object>.TablixRow>(builder.BuildRow));
            }
        }

        private sealed class TablixRowBuilder
        {
            public List<RegionCompiler.MemberNode> columnLeafs;
            public RegionCompiler.TablixBuildState owner;

            public TablixRowBuilder()
            {
            }

            /// <summary>
            /// Builds one output row from a row leaf and the shared column leaves.
            /// </summary>
            internal DataTree<object>.TablixRow BuildRow(RegionCompiler.MemberNode row)
            {
                return RegionCompiler.BuildTablixRow(this.owner.tablix, row, (IList<RegionCompiler.MemberNode>)this.columnLeafs, this.owner.owner.bodyFns);
            }
        }

        private sealed class LazyMemberSequence
        {
            public RegionCompiler.MemberListFn fn;
            public IEnumerable<RegionCompiler.MemberNode> result;

            public LazyMemberSequence()
            {
            }

            /// <summary>
            /// On first use runs the factory, memoizes the sequence and clears the factory
            /// reference; later calls return the same sequence.
            /// </summary>
            internal IEnumerable<RegionCompiler.MemberNode> GetMembers()
            {
                if (this.result == null)
                {
                    this.result = this.fn().Memoize<RegionCompiler.MemberNode>();
                    this.fn = (RegionCompiler.MemberListFn)null;
                }
                return this.result;
            }
        }

        private sealed class MemberFnFactory
        {
            public RegionCompiler.CompileContext2 compileContext;
            public RegionCompiler owner;
            public RegionCompiler.MemberIndexFn idx;

            public MemberFnFactory()
            {
            }

            /// <summary>
            /// Gives each sibling member its own child context while keeping the shared leaf
            /// counter.
            /// </summary>
            internal RegionCompiler.MemberFn2 CompileMember(TablixMember def, TablixMember original)
            {
                return this.owner.CompileMember(new RegionCompiler.CompileContext2(this.compileContext), def, original, this.idx);
            }
        }

        /// <summary>
        /// Compiled pieces of one member definition. BuildMemberNode is its MemberFn2.
        /// </summary>
        private sealed class TablixMemberCompileState
        {
            public TablixMember original;
            public bool isDetail;
            public RegionCompiler owner;
            public TablixMember def;
            public GroupLevels.LevelFn<DataTree<Aggregate>.TablixMember> levelFn;
            public HashSet<int> runningValues;
            public SortFn<RegionCompiler.EvalScope> sortFn;
            public RowFilterFn<RegionCompiler.EvalScope> filterFn;
            public RegionCompiler.ScopeFn2 headerFn;
            public int defIndex;
            public RegionCompiler.MemberFn2[] membersFn;
            public Func<SortKey, bool> unscopedSortFilter;

            public TablixMemberCompileState()
            {
            }

            /// <summary>
            /// A collection member produces a node with no header, definition index -1 and id -1,
            /// whose children are the sorted and filtered instances. A static member evaluates its
            /// header now and builds its children from its sub-member definitions.
            /// </summary>
            internal RegionCompiler.MemberNode BuildMemberNode(RegionCompiler.TablixEvalScope scope, LeafHelpers.MemberIdFn<RegionCompiler.MemberNode> idFn)
            {
                RegionCompiler.TablixMemberBuildState builder = new RegionCompiler.TablixMemberBuildState();
                builder.owner = this;
                builder.idFn = idFn;
                builder.ctx = scope;
                builder.member = builder.ctx.Member;
                if (builder.member.IsCollection)
                {
                    RegionCompiler.MemberListFn collection = new RegionCompiler.MemberListFn(builder.BuildChildMembers);
                    return RegionCompiler.MemberNode.Create(builder.ctx, (DataTree<object>.Scope)null, true, -1, -1, builder.idFn, collection);
                }
                return RegionCompiler.MemberNode.Create(builder.ctx, this.headerFn(builder.ctx), false, this.defIndex, builder.member.Id, builder.idFn, new RegionCompiler.MemberListFn(builder.BuildSubMembers));
            }

            /// <summary>
            /// True when the key's scope name equals this member's group name; used for non-detail
            /// members.
            /// </summary>
            internal bool IsUnscopedSortMember(SortKey sortKey)
            {
                return sortKey.SortExpressionScope == this.def.Group.Name;
            }
        }

        private sealed class TablixMemberBuildState
        {
            public RegionCompiler.TablixMemberCompileState owner;
            public DataTree<Aggregate>.TablixMember member;
            public LeafHelpers.MemberIdFn<RegionCompiler.MemberNode> idFn;
            public RegionCompiler.TablixEvalScope ctx;
            public Func<RegionCompiler.MemberFn2, DataTree<Aggregate>.TablixMember, RegionCompiler.MemberNode> subMemberFn;

            public TablixMemberBuildState()
            {
            }

            /// <summary>
            /// Builds the instances of a collection member with the same steps as list items:
            /// interactive sort, then levels, then scopes, then filter, then sort. The instance
            /// scopes sit under the collection's parent, not under the collection scope. prevCell
            /// is reset each time, so sub-member scopes chain only across instances of this build.
            /// </summary>
            internal IEnumerable<RegionCompiler.MemberNode> BuildChildMembers()
            {
                RegionCompiler.TablixMemberCellBuilder builder = new RegionCompiler.TablixMemberCellBuilder();
                builder.owner = this;
                IReadOnlyList<DataTree<Aggregate>.TablixMember> readOnlyList = this.member.Members;
                int[] levels = (int[])null;
                if (this.owner.owner.interactiveSort != null)
                {
                    SortKey[] sortKeys = this.ctx.GetSort(this.owner.owner.interactiveSort, this.owner.original.Header);
                    if (sortKeys != null)
                        readOnlyList = this.owner.isDetail ? ReadOnlyListExtensions.ToReadOnlyList<DataTree<Aggregate>.TablixMember>(SortKey.Apply(((IEnumerable<DataTree<Aggregate>.TablixMember>)readOnlyList).ToArray<DataTree<Aggregate>.TablixMember>(), ((IEnumerable<SortKey>)sortKeys).Where<SortKey>(RegionCompiler.DelegateCache.unscopedSortMemberFilter ?? (RegionCompiler.DelegateCache.unscopedSortMemberFilter = new Func<SortKey, bool>(RegionCompiler.DelegateCache.Instance15.IsUnscopedSortMember))).ToArray<SortKey>())) : ReadOnlyListExtensions.ToReadOnlyList<DataTree<Aggregate>.TablixMember>(SortKey.Apply(((IEnumerable<DataTree<Aggregate>.TablixMember>)readOnlyList).ToArray<DataTree<Aggregate>.TablixMember>(), ((IEnumerable<SortKey>)sortKeys).Where<SortKey>(this.owner.unscopedSortFilter ?? (this.owner.unscopedSortFilter = new Func<SortKey, bool>(this.owner.IsUnscopedSortMember))).ToArray<SortKey>()));
                }
                if (this.owner.levelFn != null)
                {
                    KeyValuePair<int, DataTree<Aggregate>.TablixMember>[] array = this.owner.levelFn(readOnlyList, RegionCompiler.DelegateCache.headerScopeSelector ?? (RegionCompiler.DelegateCache.headerScopeSelector = new Func<DataTree<Aggregate>.TablixMember, DataTree<Aggregate>.Scope>(RegionCompiler.DelegateCache.Instance15.HeaderScope))).ToArray<KeyValuePair<int, DataTree<Aggregate>.TablixMember>>();
                    readOnlyList = ((IEnumerable<KeyValuePair<int, DataTree<Aggregate>.TablixMember>>)array).Select<KeyValuePair<int, DataTree<Aggregate>.TablixMember>, DataTree<Aggregate>.TablixMember>(RegionCompiler.DelegateCache.pairMemberSelector ?? (RegionCompiler.DelegateCache.pairMemberSelector = new Func<KeyValuePair<int, DataTree<Aggregate>.TablixMember>, DataTree<Aggregate>.TablixMember>(RegionCompiler.DelegateCache.Instance15.PairMember))).Memoize<DataTree<Aggregate>.TablixMember>();
                    levels = Array.ConvertAll<KeyValuePair<int, DataTree<Aggregate>.TablixMember>, int>(array, RegionCompiler.DelegateCache.pairMemberKeySelector ?? (RegionCompiler.DelegateCache.pairMemberKeySelector = new Converter<KeyValuePair<int, DataTree<Aggregate>.TablixMember>, int>(RegionCompiler.DelegateCache.Instance15.PairMemberKey)));
                }
                // Seeding uses the running-value indexes captured from the member's context.
                IEnumerable<RegionCompiler.TablixEvalScope> scopes = RegionCompiler.EnumerateMembers(this.ctx.Parent, readOnlyList, levels, this.owner.runningValues);
                // The filter and sort work on EvalScope, so the result is cast back to member
                // scopes.
                scopes = this.owner.sortFn(this.owner.filterFn(scopes)).Cast<RegionCompiler.TablixEvalScope>();
                builder.prevCell = (RegionCompiler.TablixEvalScope)null;
                return scopes.Select<RegionCompiler.TablixEvalScope, ScopeMemberPair<RegionCompiler.TablixEvalScope, DataTree<Aggregate>.TablixMember>>(RegionCompiler.DelegateCache.memberIdPairSelector ?? (RegionCompiler.DelegateCache.memberIdPairSelector = new Func<RegionCompiler.TablixEvalScope, ScopeMemberPair<RegionCompiler.TablixEvalScope, DataTree<Aggregate>.TablixMember>>(RegionCompiler.DelegateCache.Instance15.MakeIdPair))).Select<ScopeMemberPair<RegionCompiler.TablixEvalScope, DataTree<Aggregate>.TablixMember>, RegionCompiler.MemberNode>(new Func<ScopeMemberPair<RegionCompiler.TablixEvalScope, DataTree<Aggregate>.TablixMember>, RegionCompiler.MemberNode>(builder.BuildMemberNodeFromPair));
            }

            /// <summary>
            /// Pairs each sub-member definition with the aggregated child at the same position,
            /// under this member's scope.
            /// </summary>
            internal IEnumerable<RegionCompiler.MemberNode> BuildSubMembers()
            {
                return ((IEnumerable<RegionCompiler.MemberFn2>)this.owner.membersFn).ZipEx<RegionCompiler.MemberFn2, DataTree<Aggregate>.TablixMember, RegionCompiler.MemberNode>((IEnumerable<DataTree<Aggregate>.TablixMember>)this.member.Members, this.subMemberFn ?? (this.subMemberFn = new Func<RegionCompiler.MemberFn2, DataTree<Aggregate>.TablixMember, RegionCompiler.MemberNode>(this.BuildSubMember)));
            }

            internal RegionCompiler.MemberNode BuildSubMember(RegionCompiler.MemberFn2 fn, DataTree<Aggregate>.TablixMember subMember)
            {
                // Sub-members of a static member get no previous sibling.
                return fn(new RegionCompiler.TablixEvalScope(subMember, (RegionCompiler.EvalScope)this.ctx, (RegionCompiler.EvalScope)null), this.idFn);
            }
        }

        /// <summary>
        /// prevCell is the last sub-member scope created across all instances of one collection, so
        /// matching sub-members of consecutive instances form a Previous chain.
        /// </summary>
        private sealed class TablixMemberCellBuilder
        {
            public RegionCompiler.TablixEvalScope prevCell;
            public RegionCompiler.TablixMemberBuildState owner;

            public TablixMemberCellBuilder()
            {
            }

            /// <summary>
            /// Evaluates the instance header at once; sub-members are built later.
            /// </summary>
            internal RegionCompiler.MemberNode BuildMemberNodeFromPair(ScopeMemberPair<RegionCompiler.TablixEvalScope, DataTree<Aggregate>.TablixMember> pair)
            {
                RegionCompiler.CellMemberBinder binder = new RegionCompiler.CellMemberBinder();
                binder.owner = this;
                binder.pair = pair;
                return RegionCompiler.MemberNode.Create(binder.pair.scope, this.owner.owner.headerFn(binder.pair.scope), false, this.owner.owner.defIndex, binder.pair.member.Id, this.owner.idFn, new RegionCompiler.MemberListFn(binder.ZipSubMembers));
            }
        }

        private sealed class CellMemberBinder
        {
            public ScopeMemberPair<RegionCompiler.TablixEvalScope, DataTree<Aggregate>.TablixMember> pair;
            public RegionCompiler.TablixMemberCellBuilder owner;
            public Func<RegionCompiler.MemberFn2, DataTree<Aggregate>.TablixMember, RegionCompiler.MemberNode> memberFn;

            public CellMemberBinder()
            {
            }

            internal IEnumerable<RegionCompiler.MemberNode> ZipSubMembers()
            {
                return ((IEnumerable<RegionCompiler.MemberFn2>)this.owner.owner.owner.membersFn).ZipEx<RegionCompiler.MemberFn2, DataTree<Aggregate>.TablixMember, RegionCompiler.MemberNode>((IEnumerable<DataTree<Aggregate>.TablixMember>)this.pair.member.Members, this.memberFn ?? (this.memberFn = new Func<RegionCompiler.MemberFn2, DataTree<Aggregate>.TablixMember, RegionCompiler.MemberNode>(this.ZipSubMember)));
            }

            /// <summary>
            /// Creates each sub-member scope with the last one created as Previous and records it.
            /// With instances I1 and I2, each holding sub-member S, I2's S scope gets I1's S scope
            /// as Previous, so running values continue across instances in the order the children
            /// are read.
            /// </summary>
            internal RegionCompiler.MemberNode ZipSubMember(RegionCompiler.MemberFn2 fn, DataTree<Aggregate>.TablixMember subMember)
            {
                return fn(this.owner.prevCell = new RegionCompiler.TablixEvalScope(subMember, (RegionCompiler.EvalScope)this.pair.scope, (RegionCompiler.EvalScope)this.owner.prevCell), this.owner.owner.idFn);
            }
        }

        private sealed class MemberSequence
        {
            public IReadOnlyList<DataTree<Aggregate>.TablixMember> members;
            public int[] levels;

            public MemberSequence()
            {
            }
        }

        private sealed class MemberScopeCursor
        {
            public int index;
            public RegionCompiler.MemberSequence owner;

            public MemberScopeCursor()
            {
            }

            /// <summary>
            /// Yields the headers of the members under the one at this position.
            /// </summary>
            internal IEnumerable<DataTree<Aggregate>.Scope> GetScopes()
            {
                return RegionCompiler.EnumerateMemberDescendants(this.owner.members, this.owner.levels, this.index);
            }
        }

        /// <summary>
        /// Hands out consecutive leaf numbers from 0 in call order and returns -1 for non-leaf
        /// definitions without consuming a number.
        /// </summary>
        private sealed class LeafIndexCounter
        {
            public int index;

            internal int NextLeafIndex(TablixMember member)
            {
                if (!member.IsLeaf())
                    return -1;
                int num = this.index;
                this.index = num + 1;
                return num;
            }
        }

        /// <summary>
        /// Compiled region: turns a region scope into an output region.
        /// </summary>
        private delegate DataTree<object>.DataRegion RegionFn2(RegionCompiler.EvalScope ctx);

        /// <summary>
        /// Compiled content: turns a scope into an output scope.
        /// </summary>
        private delegate DataTree<object>.Scope ScopeFn2(RegionCompiler.EvalScope ctx);

        /// <summary>
        /// Factory for member children, run at most once through MemoizeMembers.
        /// </summary>
        private delegate IEnumerable<RegionCompiler.MemberNode> MemberListFn();

        private static class EmptyFnCache
        {
            public static RowFilterFn<RegionCompiler.EvalScope> emptyFilter;
            public static SortFn<RegionCompiler.EvalScope> emptySort;
        }

        /// <summary>
        /// Compiled member: turns a member scope and an axis leaf id function into a member node.
        /// </summary>
        private delegate RegionCompiler.MemberNode MemberFn2(RegionCompiler.TablixEvalScope ctx, LeafHelpers.MemberIdFn<RegionCompiler.MemberNode> idFn);

        /// <summary>
        /// Assigns a definition leaf index to a member definition.
        /// </summary>
        private delegate int MemberIndexFn(TablixMember member);
    }
}
