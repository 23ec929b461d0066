/*
 * Wraps a command handler as an action item whose state can come from a callback. Reading Visible,
 * Latched or Enabled first asks the callback for a CommandState and copies it into the three
 * fields; with no callback the constructor values stand. Execute runs the handler between a push
 * and a pop on the owning DesignerActionList's execution-context stack, so handler code can peek
 * at which command is running. DesignerActionList.InferCommandItems builds these items from
 * methods marked with UICommandAttribute.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using DesignerActionList = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList;
    using DesignerActionMethodItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionMethodItem;
    internal class CommandActionItem : DesignerActionMethodItem
    {
        private bool visible;
        private bool latched;
        private bool enabled;
        private readonly CommandHandler methodHandler;
        private readonly CommandStateProvider statusUpdater;

        public CommandActionItem(DesignerActionList list, string name, string displayName, Guid commandGuid, int commandId,
            bool visible, bool latched, CommandHandler handler, CommandStateProvider callback)
            : base(list, name, displayName, commandGuid, commandId)
        {
            // Enabled starts true, and only the status callback can change it afterwards.
            enabled = true;
            this.visible = visible;
            this.latched = latched;
            this.methodHandler = handler;
            this.statusUpdater = callback;
        }

        /// <summary>
        /// Visible defaults to true and latched to false; with no callback these values never
        /// change.
        /// </summary>
        public CommandActionItem(DesignerActionList list, string name, string displayName, Guid commandGuid, int commandId, CommandHandler handler)
            : this(list, name, displayName, commandGuid, commandId, true, false, handler, null)
        {
        }

        public CommandActionItem(DesignerActionList list, string name, string displayName, Guid commandGuid, int commandId, CommandHandler handler, CommandStateProvider callback)
            : this(list, name, displayName, commandGuid, commandId, true, false, handler, callback)
        {
        }

        public bool Visible
        {
            get
            {
                UpdateCommandStatus();
                return visible;
            }
        }

        public bool Latched
        {
            get
            {
                UpdateCommandStatus();
                return latched;
            }
        }
        public bool Enabled
        {
            get
            {
                UpdateCommandStatus();
                return enabled;
            }
        }

        public CommandStatus Execute(CommandID commandId, ICollection argsIn, out ICollection argsOut)
        {
            // Without a handler the command is reported unsupported, and argsOut is set to null
            // because an out parameter must be assigned before returning.
            if (methodHandler == null)
            {
                argsOut = null;
                return CommandStatus.UnsupportedCommand;
            }

            // Push the command being executed onto the stack of the owning action list.
            ActionList.PushExecutionContext(commandId);
            try
            {
                return methodHandler(argsIn, out argsOut);
            }
            finally
            {
                // Popping in finally keeps the stack balanced even when the handler throws;
                // otherwise a stale command ID would stay on top for the next Peek.
                ActionList.PopExecutionContext();
            }
        }

        /// <summary>
        /// Each property read calls the callback again with the numeric command ID, so the state is
        /// never cached between reads.
        /// </summary>
        private void UpdateCommandStatus()
        {
            if (statusUpdater != null)
            {
                var status = statusUpdater(this.CommandID.ID);
                enabled = status.Enabled;
                latched = status.Latched;
                visible = status.Visible;
            }
        }
    }
}
