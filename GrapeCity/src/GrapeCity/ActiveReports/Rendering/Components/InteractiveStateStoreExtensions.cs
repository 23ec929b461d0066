/*
 * Replays interactive actions onto an InteractiveStateStore, routing each ActionKey by its kind to
 * the toggle, sort or slicer state the store holds. ApplyMany passes keys to Apply in sequence
 * order, and that order matters because a toggle flips its state on every application.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    public static class InteractiveStateStoreExtensions
    {
        public static void ApplyMany(this InteractiveStateStore store, ReportStore reportStore,
            IEnumerable<ActionKey> keys)
        {
            // A null key sequence leaves the store unchanged instead of failing.
            if (keys is null)
            {
                return;
            }

            foreach (var key in keys)
            {
                store.Apply(reportStore, key);
            }
        }

        public static void Apply(this InteractiveStateStore store, ReportStore reportStore, ActionKey actionKey)
        {
            var itemKey = actionKey.ItemKey;
            switch (actionKey.Kind)
            {
                case ActionKind.Toggle:
                    // Toggle ignores keys it does not know, so the key is registered first;
                    // applying the same toggle key twice returns it to its initial state.
                    store.ToggleStates.SetInitialState(itemKey);
                    store.ToggleStates.Toggle(itemKey);
                    break;
                case ActionKind.Sort:
                    var sort = reportStore.SortItems.FindUserSort(itemKey);
                    // A sort key with no matching user sort is ignored silently.
                    if (sort is null)
                    {
                        return;
                    }
                    InteractiveSortExtensions.ToggleSort(store.SortStates, sort.SortExpression, sort.SortExpressionScope, itemKey.ScopeId);
                    break;
                case ActionKind.Slice:
                    store.SlicersStates.Apply(actionKey);
                    break;
                case ActionKind.None:
                    break;
                default:
                    // Any kind not handled above is rejected with an exception.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
