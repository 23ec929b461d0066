using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Rdl.Tools
{
    /// <summary>
    /// This class contains extension methods for action, which help simplify using the action.
    /// </summary>
    public static class ActionExtensions
    {
        /// <summary>
        /// Returns true if the current action is empty; false otherwise. An empty action doesn't have a corresponding section in RDL.
        /// </summary>
        /// <param name="action">The instance of class Action</param>
        /// <returns>true if this action is empty</returns>
        public static bool IsEmpty(this Action action)
        {
            // A null action counts as empty. Otherwise it is empty only when no link is set and
            // drillthrough, slice and apply-parameters are each absent or carry nothing.
            if (action != null)
            {
                return
                    action.BookmarkLink.IsNullOrEmpty() &&
                    action.Hyperlink.IsNullOrEmpty() &&
                    (action.Drillthrough == null || action.Drillthrough.ReportName.IsNullOrEmpty()) &&
                    (action.Slice == null || action.Slice.Slicers.Count == 0) &&
                    (action.ApplyParameters == null || action.ApplyParameters.Parameters.Count == 0);
            }
            return true;
        }
    }
}
