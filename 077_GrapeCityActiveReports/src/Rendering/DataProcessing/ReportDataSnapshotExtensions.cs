/*
 * Rebuilds a report snapshot's result tree so that it reflects interactive sorting and slicing.
 * ApplyInteractivity first gathers the interactive state: it starts from the snapshot's saved
 * slicer values, then applies a sequence of sort and slice actions on top. It then either reuses
 * the existing result tree or rebuilds one from the aggregate tree. For a rebuild, the evaluation
 * context is resolved per report through the store. The returned snapshot keeps the original data
 * definition and aggregate tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Core.Rendering.Tablix2;
using GrapeCity.ActiveReports.Rendering.Data.I;
using GrapeCity.ActiveReports.Rendering.Interactivity;
using GrapeCity.ActiveReports.Rendering.Interactivity.I;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Rendering.DataProcessing
{
	public static class ReportDataSnapshotExtensions
	{
		public static ReportDataSnapshot ApplyInteractivity(this ReportSnapshot snapshot, ReportStore reportStore, IEnumerable<ActionKey> actions, IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = null)
		{
			GrapeCity.Enterprise.Data.DataEngine.InteractiveState interactiveState = ReportDataSnapshotExtensions.GetInteractiveState(snapshot, reportStore, actions);
			ReportDataSnapshot result = snapshot.Data;
			// A rebuild happens only when an aggregate tree exists and at least one sort or slicer
			// is present; otherwise the stored result tree is reused unchanged. The lambda looks
			// up each report definition by name in the store and passes customContext through to
			// the evaluation context.
			DataTree<object>.Snapshot snapshot2 = (result.AggregateTree is null || !interactiveState.Sorting.Any<KeyValuePair<int, InteractiveSort[]>>() && !interactiveState.Slicers.Any<SlicerState>()) ? result.ResultTree : DataTreeBuilder.RebuildResultTree(result, (GrapeCity.Enterprise.Data.DataEngine.Definitions.Report reportDef, DataParameter[] dataParams) => DataTreeBuilder.CreateSnapshotEvaluationContext(reportStore.GetReport(reportDef.Name), dataParams, reportStore.ResourceLocator, null, customContext), interactiveState);
			return new ReportDataSnapshot(result.ReportDataDefinition, result.AggregateTree, snapshot2, null, 1);
		}

		private static GrapeCity.Enterprise.Data.DataEngine.InteractiveState GetInteractiveState(ReportSnapshot snapshot, ReportStore reportStore, IEnumerable<ActionKey> actions)
		{
			InteractiveSortState interactiveSortState = new InteractiveSortState();
			// Slicer state is seeded from the snapshot's saved slicers, or is empty when there are
			// none, so that later Slice actions apply on top of it.
			SlicerStateMap slicerState = new SlicerStateMap(snapshot.Slicers?.Select(delegate(ReportSlicerState x)
			{
				SlicerKey key = (SlicerKey)x.Name;
				Variant value = Variant.FromObject(x.Value);
				return new SlicerState(key, value);
			}) ?? Enumerable.Empty<SlicerState>());
			// With no actions, the result holds only the snapshot's slicers and an empty sort
			// state.
			if (actions == null)
			{
				return new GrapeCity.Enterprise.Data.DataEngine.InteractiveState
				{
					Slicers = slicerState.Slicers.ToArray(),
					Sorting = interactiveSortState
				};
			}
			// Actions are applied in the given order. Kinds other than Sort and Slice fall through
			// the switch and are ignored.
			foreach (ActionKey item in actions)
			{
				switch (item.Kind)
				{
				case ActionKind.Sort:
				{
					GrapeCity.ActiveReports.Rendering.Components.ReportItemKey itemKey = item.ItemKey;
					GrapeCity.ActiveReports.PageReportModel.UserSort userSort = reportStore.SortItems.FindUserSort(itemKey);
					// A Sort action whose item has no user sort in the store is skipped without
					// error.
					if (userSort != null)
					{
						InteractiveSortState sort = interactiveSortState;
						GrapeCity.ActiveReports.PageReportModel.UserSort userSort2 = userSort;
						string sortExpression = userSort2.SortExpression;
						ItemDataScopeId itemDataScopeId = userSort2.SortExpressionScope;
						int scopeId = itemKey.ScopeId;
						// The sort state is updated with the sort expression, the scope that
						// expression belongs to, and the scope id of the clicked item.
						GrapeCity.ActiveReports.Core.Rendering.Tablix2.SortToggler.ToggleSort(sort, sortExpression, itemDataScopeId, scopeId);
					}
					break;
				}
				case ActionKind.Slice:
					slicerState.Apply(item);
					break;
				}
			}
			return new GrapeCity.Enterprise.Data.DataEngine.InteractiveState
			{
				Slicers = slicerState.Slicers.ToArray(),
				Sorting = interactiveSortState
			};
		}
	}
}
