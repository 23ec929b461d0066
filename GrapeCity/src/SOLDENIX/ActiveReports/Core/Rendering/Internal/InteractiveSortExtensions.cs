/*
 * Extension methods that read and toggle the interactive sort that an InteractiveSortState keeps
 * for each member id. ToggleSort calls GetSortState to get the current direction for an
 * expression, then stores the opposite direction for that member.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using Ex = GrapeCity.Enterprise.Data.Expressions;
using Definitions = GrapeCity.Enterprise.Data.DataEngine.Definitions;
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class InteractiveSortExtensions
    {
        public static SortState GetSortState(this InteractiveSortState state, int memberId, Ex.ExpressionInfo sortExpression)
        {
            InteractiveSort[] array = state.Get(memberId);
            if (array == null || array.Length == 0)
            {
                return SortState.None;
            }
            // Only the first stored sort whose expression equals sortExpression under the ==
            // operator counts.
            int num = Array.FindIndex(array, (InteractiveSort s) => s.SortExpression == sortExpression);
            if (num < 0)
            {
                return SortState.None;
            }
            return (array[num].Direction != Definitions.SortDirection.Ascending) ? SortState.Descending : SortState.Ascending;
        }

        public static void ToggleSort(this InteractiveSortState state, Ex.ExpressionInfo sortInfo, string field, int memberId)
        {
            // Negative member ids are ignored, with no error.
            if (memberId >= 0)
            {
                // None and Descending both become Ascending, so the first toggle sorts ascending.
                // Only a current Ascending flips to Descending.
                Definitions.SortDirection order = (state.GetSortState(memberId, sortInfo) != SortState.Ascending) ? Definitions.SortDirection.Ascending : Definitions.SortDirection.Descending;
                state.Set(memberId, new InteractiveSort(sortInfo, field, order));
            }
        }
    }
}
