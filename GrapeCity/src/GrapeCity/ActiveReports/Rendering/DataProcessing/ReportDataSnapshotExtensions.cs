/*
 * Rebuilds a report's data tree with user interactivity applied. Action keys are folded into an
 * interactive state that holds sort toggles and slicer values, and DataTreeBuilder uses that state
 * to regenerate the result tree. The obsolete entry point wraps a plain data snapshot in a
 * ReportSnapshot and forwards to the same path. The ReportStore supplies both the user sort
 * definitions and the report definitions needed for expression evaluation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.DataProcessing
{
    /// <summary>
    /// Extension methods for applying sorting and other data processing to ReportDataSnapshot.
    /// </summary>
    public static class ReportDataSnapshotExtensions
    {
        /// <summary>
        /// Applies user-requested sorting changes to a snapshot and returns an updated version.
        /// </summary>
        [Obsolete("User ApplyInteractivity")]
        public static ReportDataSnapshot ApplyUserSort(
            this ReportDataSnapshot snapshot,
            ReportStore reportStore,
            IEnumerable<ActionKey> actions,
            DataParameter[] parameters = null,
            IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = null)
        {
            // Because this forwards to the general path, any Slice actions in the list are applied
            // along with the Sort actions.
            return ApplyInteractivity(
                new ReportSnapshot(snapshot),
                reportStore,
                actions,
                customContext);
        }

        /// <summary>
        /// Applies interactivity (sorting and slicing) to a ReportSnapshot and returns an updated ReportDataSnapshot.
        /// Processes both <see cref="ActionKind.Sort"/> and <see cref="ActionKind.Slice"/> actions from the provided actions collection.
        /// </summary>
        public static ReportDataSnapshot ApplyInteractivity(
            this ReportSnapshot snapshot,
            ReportStore reportStore,
            IEnumerable<ActionKey> actions,
            IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = null)
        {
            InteractiveState interactiveState = GetInteractiveState(snapshot, reportStore, actions);
            ReportDataSnapshot data = snapshot.Data;

            // The rebuild calls this callback with a report definition and its parameters. It
            // looks up the report with the same name in the store, so expressions are evaluated
            // against that report, the store's resource locator and the caller's custom context.
            DataTree<object>.Snapshot updatedTree = DataTreeBuilder.RebuildResultTree(
                data,
                (GrapeCity.Enterprise.Data.DataEngine.Definitions.Report reportDef, DataParameter[] rdParams) =>
                {
                    GrapeCity.ActiveReports.PageReportModel.Report rdl = reportStore.GetReport(reportDef.Name);
                    return DataTreeBuilder.CreateSnapshotEvaluationContext(rdl, rdParams, reportStore.ResourceLocator, null, customContext);
                },
                interactiveState);

            // The data definition and aggregate tree are carried over unchanged, and only the
            // result tree is replaced.
            return new ReportDataSnapshot(
                data.ReportDataDefinition,
                data.AggregateTree,
                updatedTree);
        }

        private static InteractiveState GetInteractiveState(ReportSnapshot snapshot, ReportStore reportStore, IEnumerable<ActionKey> actions)
        {
            InteractiveSortState interactiveSortState = new InteractiveSortState();

            // Slicer values already saved in the snapshot seed the state, so slice actions are
            // applied on top of them; a null slicer list gives an empty set.
            IEnumerable<SlicerState> slicers = snapshot.Slicers?.Select((ReportSlicerState ch) => new SlicerState((SlicerKey)ch.Name, Variant.FromObject(ch.Value))) 
                                               ?? Enumerable.Empty<SlicerState>();
            SlicerStateSet interactiveSlicerState = new SlicerStateSet(slicers);
            // Actions are handled in sequence, and kinds other than Sort and Slice are ignored.
            foreach (ActionKey item in actions)
            {
                switch (item.Kind)
                {
                    case ActionKind.Sort:
                        var itemKey = item.ItemKey;
                        UserSort userSort = reportStore.SortItems.FindUserSort(itemKey);
                        // A sort action whose item key has no user sort registered in the store is
                        // skipped without error.
                        if (userSort != null)
                        {
                            InteractiveSortExtensions.ToggleSort(interactiveSortState, userSort.SortExpression, userSort.SortExpressionScope, itemKey.ScopeId);
                        }
                        break;

                    case ActionKind.Slice:
                        interactiveSlicerState.Apply(item);
                        break;
                }
            }
            // The slicer set is copied into an array only after every action has been applied.
            return new InteractiveState
            {
                Slicers = interactiveSlicerState.Slicers.ToArray(),
                Sorting = interactiveSortState
            };
        }
    }
}
