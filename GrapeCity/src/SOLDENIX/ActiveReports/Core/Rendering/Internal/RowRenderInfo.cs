/*
 * Holds the per-row render data of a table row: its compiled action, a hidden-state evaluator and,
 * when the table details are grouped, a grouping-label evaluator. The file also defines two action
 * types that expose through IAction only their parameter or slicer values.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using ApplyParametersAction = GrapeCity.ActiveReports.Extensibility.Rendering.Components.ApplyParametersAction;
    internal class RowRenderInfo
    {
        public readonly ActionProgram Action;
        public readonly EvalFunc<bool> Hidden;
        public readonly EvalFunc<string> GroupingLabel;

        public RowRenderInfo(TableRow row, Table table, ProgramBase program)
        {
            // An empty row action is stored as null rather than as an empty program.
            Action = row.Action.IsEmpty() ? null : new ActionProgram(program, row.Action);
            // A row without Visibility, or one whose compiled Hidden is null, gets the shared
            // FalseValue instead, so Hidden is never null and such a row is shown.
            Hidden = row.Visibility?.Hidden.CompileBool();
            if (Hidden == null)
                Hidden = FalseValue;
            // GroupingLabel is set only when the table details have a grouping; otherwise it stays
            // null.
            if (table.Details != null && table.Details.Grouping != null)
                GroupingLabel = table.Details.Grouping.Label.CompileString();
        }

        /// <summary>
        /// One evaluator shared by all rows that returns false for any input.
        /// </summary>
        private static readonly EvalFunc<bool> FalseValue = EvalFuncFactory.New<bool>(x => false);
    }

    /// <summary>
    /// Applies parameter values. It reports itself as an ApplyParameters action and has no bookmark,
    /// hyperlink or drillthrough.
    /// </summary>
    internal sealed class ParameterizedAction : ApplyParametersAction, IAction
    {
        private readonly ApplyParametersActionValue[] parameters;

        public ParameterizedAction(ApplyParametersActionValue[] parameters)
        {
            // Keeps the array reference it is given; Parameters returns that same array.
            this.parameters = parameters;
        }

        public override ApplyParametersActionValue[] Parameters => this.parameters;

        public override string TargetBookmark => null;

        string IAction.BookmarkLink => null;

        string IAction.HyperLink => null;

        IDrillthrough IAction.Drillthrough => null;

        ActionType IAction.ActionType => ActionType.ApplyParameters;

        /// <summary>
        /// Empty when the array has no parameter values.
        /// </summary>
        internal override bool IsEmpty => Parameters.Length == 0;
    }

    /// <summary>
    /// Carries slicer values. It reports Slice and, like ParameterizedAction, has no link targets.
    /// </summary>
    internal sealed class SlicerAction : GrapeCity.ActiveReports.Extensibility.Rendering.Components.SliceAction, IAction
    {
        private readonly SlicerActionValue[] slicers;

        public SlicerAction(SlicerActionValue[] slicers)
        {
            this.slicers = slicers;
        }

        public override SlicerActionValue[] Slicers => this.slicers;

        string IAction.BookmarkLink => null;

        string IAction.HyperLink => null;

        IDrillthrough IAction.Drillthrough => null;

        ActionType IAction.ActionType => ActionType.Slice;
        
        /// <summary>
        /// Empty when the array has no slicer values.
        /// </summary>
        internal override bool IsEmpty => Slicers.Length == 0;
    }
}
