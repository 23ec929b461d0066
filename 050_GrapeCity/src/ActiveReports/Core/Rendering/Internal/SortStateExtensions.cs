/*
 * Reads and flips the interactive sort direction stored for each scope id. GetSortState finds the
 * entry whose expression matches in the scope's sort list and reports its direction. ToggleSort
 * uses that answer to store one sort for the scope with the next direction.
 */
using System;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class SortStateExtensions
	{
		public static SortState GetSortState(this InteractiveSortState sortState, int scopeId, ExpressionInfo sortExpression)
		{
			InteractiveSort[] currentSortState = sortState.Get(scopeId);
			if (currentSortState == null || currentSortState.Length == 0)
				return SortState.None;

			var index = Array.FindIndex(currentSortState, item => item.SortExpression == sortExpression);
			if (index < 0)
				return SortState.None;

			// Any direction other than Ascending is reported as Descending.
			if (currentSortState[index].Direction != SortDirection.Ascending)
				return SortState.Descending;

			return SortState.Ascending;
		}

		public static void ToggleSort(this InteractiveSortState sortState, ExpressionInfo sortExpression, string sortExpressionScope, int scopeId)
		{
			// A negative scope id leaves the sort state unchanged.
			if (scopeId < 0)
				return;

			SortState state = sortState.GetSortState(scopeId, sortExpression);
			// Both None and Descending lead to Ascending, so repeated toggles alternate Ascending,
			// Descending, Ascending.
			SortDirection nextDirection = (state == SortState.Ascending) ? SortDirection.Descending : SortDirection.Ascending;
			sortState.Set(scopeId, new InteractiveSort(sortExpression, sortExpressionScope, nextDirection));
		}
	}
}
