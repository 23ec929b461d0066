using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Represents actions that are performed when a textbox or an image is clicked.
    /// </summary>
    [Serializable]
    public sealed class ActionInfo
    {
        /// <summary>
        /// Starts with one default Action, so a new instance always has an action to edit.
        /// </summary>
        private readonly List<Action> _actions = new List<Action>{new Action()};

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionInfo"/> class.
        /// </summary>
        public ActionInfo()
        {
        }

        /// <summary>
        /// Gets a collection of actions. On hyperlink click all actions are applied in order defined in collection.
        /// </summary>
        /// <value>A collection of <see cref="Action"/> objects.</value>
        public IList<Action> Actions => _actions;

        /// <summary>
        /// For each action, yields in a fixed order: bookmark link, hyperlink, drillthrough report
        /// name, then the slicer values. Values are yielded as stored, without filtering.
        /// </summary>
        internal IEnumerable<ExpressionInfo> GetExpressions()
        {
            foreach (Action action in _actions)
            {
                yield return action.BookmarkLink;
                yield return action.Hyperlink;
                yield return action.Drillthrough.ReportName;
                // Slice is optional; without it, no slicer values are yielded for that action.
                if(action.Slice != null)
                    foreach (var slice in action.Slice.Slicers)
                    {
                        yield return slice.Value;

                    }
            }
        }
    }
}
