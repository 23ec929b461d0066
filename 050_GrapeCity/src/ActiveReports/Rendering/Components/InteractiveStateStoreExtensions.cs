/*
 * Replays user interactions, given as action keys, onto an InteractiveStateStore. Each key is
 * routed by its kind to the toggle, sort or slicer state it changes. The report store is consulted
 * only for sort keys, to find the user sort that a key refers to.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Layout.V2.Scoping;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Core;
using GrapeCity.ActiveReports.Rendering.Core.Shapes;
using GrapeCity.Enterprise.Data.DataEngine;

namespace GrapeCity.ActiveReports.Rendering.Components
{
  public static class InteractiveStateStoreExtensions
  {
    /// <summary>
    /// Applies multiple keys at once.
    /// </summary>
    public static void ApplyMany(this InteractiveStateStore store, ReportStore reportStore, IEnumerable<ActionKey> keys)
    {
      // A null key list does nothing. Keys are applied in order, so the same toggle key listed
      // twice flips that toggle and then flips it back.
      if (keys == null)
        return;

      foreach (var key in keys)
        store.Apply(reportStore, key);
    }

    /// <summary>
    /// Applies the interactive states of current area.
    /// </summary>
    public static void Apply(this InteractiveStateStore store, ReportStore reportStore, ActionKey actionKey)
    {
      var key = actionKey.ItemKey;
      switch (actionKey.Kind)
      {
        case ActionKind.Toggle:
          // SetInitialState registers the key only if it is absent, so the Toggle that follows
          // always finds an entry to flip. Without it, Toggle would ignore a key it has never
          // seen.
          store.ToggleStates.SetInitialState(key);
          store.ToggleStates.Toggle(key);
          break;
        case ActionKind.Sort:
          // A sort key with no matching user sort in the report store is skipped silently.
          var userSort = reportStore.SortItems.FindUserSort(key);
          if (userSort != null)
            store.SortStates.ToggleSort(userSort.SortExpression, userSort.SortExpressionScope, key.ScopeId);
          break;
        case ActionKind.Slice:
          store.SlicersStates.Apply(actionKey);
          break;
        case ActionKind.None:
          break;
        default:
          // Any kind not handled above throws, so an unknown kind is never silently ignored.
          throw new ArgumentOutOfRangeException();
      }
    }
  }
}
