/*
 * Base command list for chart parts. Every handler it declares answers UnsupportedCommand, and
 * UpdateStatus returns the same state for any command id. Each UICommand attribute pairs a handler
 * with a command group identifier and an id, and most of them name UpdateStatus as the status
 * callback. Derived lists such as the area list override the two virtual handlers for background
 * color and borders. Clipboard, delete, grid alignment and ordering commands remain unsupported
 * for every part that uses this list.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System.Collections;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
    internal class ChartPartActionList : FontCommandDesigner
    {
        public ChartPartActionList(IComponent component)
            : base(component)
        {
        }

        /// <summary>
        /// Items are inferred from this instance, so attributed handlers declared by a subclass are
        /// collected as well.
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            var actionItems = new DesignerActionItemCollection();
            InferCommandItems(this, actionItems);
            return actionItems;
        }

        /// <summary>
        /// Virtual so that a part with a fill can override it. Here the command is reported
        /// unsupported.
        /// </summary>
        [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 51, nameof(UpdateStatus))]
        protected virtual CommandStatus OnBackGroundColorHandler(ICollection args, out ICollection outcome)
        {
            outcome = null;
            return CommandStatus.UnsupportedCommand;
        }

        /// <summary>
        /// Cut, copy, paste, delete, align to grid, send to back and bring to front all answer
        /// UnsupportedCommand.
        /// </summary>
        [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 16, nameof(UpdateStatus))]
        protected CommandStatus OnCut(ICollection args, out ICollection outcome)
        {
            outcome = null;
            return CommandStatus.UnsupportedCommand;
        }

        [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 15, nameof(UpdateStatus))]
        protected CommandStatus OnCopy(ICollection args, out ICollection outcome)
        {
            outcome = null;
            return CommandStatus.UnsupportedCommand;
        }

        [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 26, nameof(UpdateStatus))]
        protected CommandStatus OnPaste(ICollection args, out ICollection outcome)
        {
            outcome = null;
            return CommandStatus.UnsupportedCommand;
        }

        [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, nameof(UpdateStatus))]
        protected CommandStatus OnDelete(ICollection args, out ICollection outcome)
        {
            outcome = null;
            return CommandStatus.UnsupportedCommand;
        }

        [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 5, nameof(UpdateStatus))]
        protected CommandStatus OnAlignToGrid(ICollection args, out ICollection outcome)
        {
            outcome = null;
            return CommandStatus.UnsupportedCommand;
        }

        [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 33, nameof(UpdateStatus))]
        protected CommandStatus OnSendToBack(ICollection args, out ICollection outcome)
        {
            outcome = null;
            return CommandStatus.UnsupportedCommand;
        }

        [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 11, nameof(UpdateStatus))]
        protected CommandStatus OnBringToFront(ICollection args, out ICollection outcome)
        {
            outcome = null;
            return CommandStatus.UnsupportedCommand;
        }

        /// <summary>
        /// Private, so ids 265, 267 and 269 stay bound to this handler and no subclass can override
        /// it.
        /// </summary>
        [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 265, nameof(UpdateStatus))]
        [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 267, nameof(UpdateStatus))]
        [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 269, nameof(UpdateStatus))]
        private CommandStatus OnBorderStylesDummy(ICollection args, out ICollection outcome)
        {
            outcome = null;
            return CommandStatus.UnsupportedCommand;
        }

        /// <summary>
        /// Virtual handler for the other border ids. The area list overrides it for 272 and 277 and
        /// attaches 273 to 276 to its own dummy.
        /// </summary>
        [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 277, nameof(UpdateStatus))]
        [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 272, nameof(UpdateStatus))]
        [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 273, nameof(UpdateStatus))]
        [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 274, nameof(UpdateStatus))]
        [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 275, nameof(UpdateStatus))]
        [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 276, nameof(UpdateStatus))]
        protected virtual CommandStatus OnBorderStyles(ICollection args, out ICollection outcome)
        {
            outcome = null;
            return CommandStatus.UnsupportedCommand;
        }

        /// <summary>
        /// The id is ignored, and each call builds a new CommandState from two false flags.
        /// </summary>
        protected CommandState UpdateStatus(int commandId)
        {
            var state = new CommandState(false, false);
            return state;
        }
    }
}
