using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.DataProcessing
{
    /// <summary>
    /// Extension methods for <see cref="ReportDataSnapshot"/>.
    /// </summary>
    public static class ReportDataSnapshotExtensions
    {
        /// <summary>
        /// Applies interactive slicing and sorting to the report data snapshot.
        /// </summary>
        public static ReportDataSnapshot ApplyInteractivity(this ReportSnapshot snapshot, ReportStore reportStore,
            IEnumerable<ActionKey> actions, IReadOnlyDictionary<string, System.Func<CustomContextArgs, object>> customContext = null)
            => ApplyInteractivity(snapshot, reportStore, actions, customContext, (IEnumerable<InteractiveFilterState>)null);

        /// <summary>
        /// Applies interactive slicing and sorting to the report data snapshot.
        /// </summary>
        public static ReportDataSnapshot ApplyInteractivity(this ReportSnapshot snapshot, ReportStore reportStore,
            IEnumerable<ActionKey> actions, IReadOnlyDictionary<string, System.Func<CustomContextArgs, object>> customContext, IEnumerable<InteractiveFilterState> filters)
        {
            var interactiveState = GetInteractiveState(snapshot, reportStore, actions);
            var data = snapshot.Data;
            var filtersArray = filters?.ToArray() ?? [];
            DataTree<object>.Snapshot resultTree;
            // Re-aggregation runs only when there is an aggregate tree and at least one sort,
            // slicer or filter; otherwise the stored result tree is returned unchanged.
            if (data.AggregateTree is { } aggregateTree && (interactiveState.Sorting.Any() || interactiveState.Slicers.Any() || filtersArray.Length > 0))
            {
                // The context factory is built once and shared by both transforms; each call looks
                // up the report by its definition name in the report store.
                var contextFn = ReportContextFactory.CreateReportContextFn((reportDef, dataParams) =>
                {
                    var report = reportStore.GetReport(reportDef.Name);

                    var context = DataTreeBuilder.CreateSnapshotEvaluationContext(report, dataParams, reportStore.ResourceLocator, null, customContext);

                    return context;
                }, null);

                // Filters are applied first to the records tree, producing a fresh aggregate tree,
                // and the sorts and slicers are then applied to that tree. With no filters or no
                // records tree, the stored aggregate tree is used directly.
                resultTree = DataProcessor.Transform(
                    filtersArray.Length == 0 || data.RecordsTree == null
                        ? aggregateTree
                        : DataProcessor.Transform(data.RecordsTree,
                            aggregateTree.Definition, new InteractiveState { Slicers = filtersArray.Select(static f => f.ToSlicerState()).ToArray() }, contextFn),
                    data.ResultTree.Definition, // definition remains unchanged (sorts/slicers are not define changes)
                    interactiveState,
                    contextFn);
            }
            else
            {
                resultTree = data.ResultTree;
            }

            // The definition, records and aggregate trees are passed through unchanged; only the
            // result tree can differ from the input snapshot.
            return new ReportDataSnapshot(
                data.ReportDataDefinition,
                data.RecordsTree,
                data.AggregateTree,
                resultTree);
        }

        private static InteractiveState GetInteractiveState(ReportSnapshot snapshot, ReportStore reportStore, IEnumerable<ActionKey> actions)
        {
            var sorting = new InteractiveSortState();
            // Slicer values stored with the snapshot seed the state, so actions in this call are
            // layered on top of earlier selections instead of replacing them.
            var slicingState = new SlicerStateStore(snapshot.Slicers?.Select(x => new SlicerState((SlicerKey)x.Name, Variant.FromObject(x.Value))) ?? Enumerable.Empty<SlicerState>());

            // With no actions, the snapshot's own slicers still flow through, so a stored slice is
            // re-applied.
            if (actions == null)
            {
                return new InteractiveState
                {
                    Slicers = slicingState.Slicers.ToArray(),
                    Sorting = sorting,
                };
            }

            // Actions are processed in order: repeated sort actions toggle the same sort, so their
            // count and order determine the final direction.
            foreach (var action in actions)
            {
                switch (action.Kind)
                {
                    case ActionKind.Sort:
                        var itemKey = action.ItemKey;
                        var sortItem = reportStore.SortItems.FindUserSort(itemKey);
                        // Sort actions whose item key has no registered user sort are ignored.
                        if (sortItem != null)
                            sorting.ToggleSort(sortItem.SortExpression, sortItem.SortExpressionScope,
                                // The exact scope of the user menu may not appear in the query:
                                // if there is a recursive hierarchy, the menu may be related
                                // to the root or intermediate scope of recursion. In such cases,
                                // we use the text box's scope, because the recursive hierarchy
                                // sort does not exist in the query, but the text box's sort
                                // does exist.
                                itemKey.ScopeId);
                        break;
                    case ActionKind.Slice:
                        slicingState.Apply(action);
                        break;
                }
            }

            return new InteractiveState
            {
                Slicers = slicingState.Slicers.ToArray(),
                Sorting = sorting,
            };
        }
    }
}
