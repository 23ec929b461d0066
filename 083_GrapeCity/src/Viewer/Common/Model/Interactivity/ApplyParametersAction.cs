/*
 * Action that carries report parameter values and, optionally, a bookmark name.
 * DefaultActionHandler navigates to that bookmark when the name is non-empty.
 */
using System.Collections.Generic;

namespace GrapeCity.Viewer.Common.Model.Interactivity
{
    public class ApplyParametersAction : IAction
    {
        public ApplyParametersAction(IEnumerable<IParameter> parameters, string targetBookmark = null)
        {
            this.Parameters = parameters;
            this.TargetBookmark = targetBookmark;
        }

        public IEnumerable<IParameter> Parameters { get; }
        public string TargetBookmark { get; }
    }
}
