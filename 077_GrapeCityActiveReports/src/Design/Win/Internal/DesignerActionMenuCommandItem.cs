using System.ComponentModel.Design;
using System;
using System.Collections;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using GrapeCity.ActiveReports.Design.DdrDesigner;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;

    /// <summary>
    /// Represents a smart tag item that represents a menu command.
    /// </summary>
    internal class CommandItem : DesignerActionMethodItem
    {
        /// <summary>
        /// The flags hold the constructor values until a status updater overwrites them. Enabled
        /// always starts true, since no constructor takes it.
        /// </summary>
        private bool visible;
        private bool latched;
        private bool enabled;
        private CommandStatusQuery methodHandler;
        private CommandStateFactory statusUpdater;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandItem"/> class.
        /// </summary>
        /// <param name="actionList">The <see cref="DesignerActionList">DesignerActionList</see> that this item is associated with.</param>
        /// <param name="memberName">The name of a member (method) of the component.</param>
        /// <param name="displayName">The text that appears in the actions list when the item is displayed in the smart tag panel.</param>
        /// <param name="guidCommandGroup">The command menu of the command.</param>
        /// <param name="id">The command ID of the command.</param>
        /// <param name="visible">The item is visible.</param>
        /// <param name="latched">The item's state is latched.</param>
        /// <param name="methodHandler">The method handler.</param>
        /// <param name="statusUpdater">The status updater.</param>
        public CommandItem(DesignerActionList actionList, string memberName, string displayName, Guid guidCommandGroup, int id, bool visible, bool latched, CommandStatusQuery methodHandler, CommandStateFactory statusUpdater) : base(actionList, memberName, displayName, guidCommandGroup, id)
        {
            this.enabled = true;
            this.visible = visible;
            this.latched = latched;
            this.methodHandler = methodHandler;
            this.statusUpdater = statusUpdater;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandItem"/> class.
        /// </summary>
        /// <param name="actionList">The <see cref="DesignerActionList">DesignerActionList</see> that this item is associated with.</param>
        /// <param name="memberName">The name of a member (method) of the component.</param>
        /// <param name="displayName">The text that appears in the actions list when the item is displayed in the smart tag panel.</param>
        /// <param name="guidCommandGroup">The command menu of the command.</param>
        /// <param name="id">The command ID of the command.</param>
        /// <param name="methodHandler">The method handler.</param>
        public CommandItem(DesignerActionList actionList, string memberName, string displayName, Guid guidCommandGroup, int id, CommandStatusQuery methodHandler)
            : this(actionList, memberName, displayName, guidCommandGroup, id, true, false, methodHandler, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandItem"/> class.
        /// </summary>
        /// <param name="actionList">The <see cref="DesignerActionList">DesignerActionList</see> that this item is associated with.</param>
        /// <param name="memberName">The name of a member (method) of the component.</param>
        /// <param name="displayName">The text that appears in the actions list when the item is displayed in the smart tag panel.</param>
        /// <param name="guidCommandGroup">The command menu of the command.</param>
        /// <param name="id">The command ID of the command.</param>
        /// <param name="methodHandler">The method handler.</param>
        /// <param name="statusUpdater">The status updater.</param>
        public CommandItem(DesignerActionList actionList, string memberName, string displayName, Guid guidCommandGroup, int id, CommandStatusQuery methodHandler, CommandStateFactory statusUpdater)
            : this(actionList, memberName, displayName, guidCommandGroup, id, true, false, methodHandler, statusUpdater)
        {
        }

        /// <summary>
        /// The value indicates whether the smart tag menu command item is visible to the design time environment.
        /// </summary>
        /// <value>true if the smart tag menu command should be exposed to the environment; otherwise, false.</value>
        public bool Visible
        {
            get
            {
                // Each read of Visible, Latched or Enabled calls the status updater when one is
                // set. The result reflects the current state, at the cost of one callback per
                // read.
                this.UpdateCommandStatus();
                return this.visible;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the smart tag menu command item is latched.
        /// </summary>
        /// <value>true if the command is latched; otherwise, false.</value>
        public bool Latched
        {
            get
            {
                this.UpdateCommandStatus();
                return this.latched;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the smart tag menu command item is enabled.
        /// </summary>
        /// <value>true if this command is allowed to execute based upon the current context; otherwise, false.</value>
        public bool Enabled
        {
            get
            {
                this.UpdateCommandStatus();
                return this.enabled;
            }
        }

        /// <summary>
        /// Executes the given command.
        /// </summary>
        /// <param name="cmd">The command to execute.</param>
        /// <param name="paramsIn">The collection of optional arguments.</param>
        /// <param name="paramsOut">The optional resulting values.</param>
        /// <returns>The status of the command execution.</returns>
        public CommandStatus Execute(CommandID cmd, ICollection paramsIn, out ICollection paramsOut)
        {
            // A command without a handler reports UnsupportedCommand; paramsOut still has to be
            // assigned.
            if (this.methodHandler == null)
            {
                paramsOut = null;
                return CommandStatus.UnsupportedCommand;
            }

            // The command is pushed so the handler can Peek it to learn which command it is
            // serving. The pop sits in finally so the stack stays balanced when the handler
            // throws.
            this.ActionList.PushExecutionContext(cmd);
            try
            {
                return this.methodHandler(paramsIn, out paramsOut);
            }
            finally
            {
                this.ActionList.PopExecutionContext();
            }
        }

        private void UpdateCommandStatus()
        {
            if (this.statusUpdater != null)
            {
                // CommandID is never null here, because every CommandItem constructor goes through
                // the overload that sets it. All three flags are replaced, including the
                // visibility and latch given at construction.
                GrapeCity.ActiveReports.Design.DdrDesigner.Actions.CommandState state = this.statusUpdater(this.CommandID.ID);
                this.enabled = state.Enabled;
                this.latched = state.Latched;
                this.visible = state.Visible;
            }
        }
    }

    /// <summary>
    /// Represents a custom command item with an optional parent command and icon.
    /// </summary>
    internal sealed class DesignerActionCustomCommandItem : CommandItem
    {
        /// <summary>
        /// Zero means the command has no parent, which is how InferCommandItems leaves it when the
        /// attribute gives 0. The icon is held by reference and this item does not dispose it.
        /// </summary>
        private int _parentCommandID;

        private Image _image;

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerActionCustomCommandItem"/> class.
        /// </summary>
        /// <param name="actionList">The <see cref="DesignerActionList">DesignerActionList</see> that this item is associated with.</param>
        /// <param name="memberName">The name of a member (method) of the component.</param>
        /// <param name="displayName">The text that appears in the actions list when the item is displayed in the smart tag panel.</param>
        /// <param name="guidCommandGroup">The identifier for menu command for <see cref="DesignerActionMethodItem">DesignerActionMethodItem</see> that will be invoked via the call to its Invoke method.</param>
        /// <param name="id">The command ID of the command.</param>
        /// <param name="methodHandler">Represents a method handler to invoke when the command is executed.</param>
        public DesignerActionCustomCommandItem(
            DesignerActionList actionList,
            string memberName,
            string displayName,
            Guid guidCommandGroup,
            int id,
            CommandStatusQuery methodHandler)
            : base(actionList, memberName, displayName, guidCommandGroup, id, methodHandler)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerActionCustomCommandItem"/> class.
        /// </summary>
        /// <param name="actionList">The <see cref="DesignerActionList">DesignerActionList</see> that this item is associated with.</param>
        /// <param name="memberName">The name of a member (method) of the component.</param>
        /// <param name="displayName">The text that appears in the actions list when the item is displayed in the smart tag panel.</param>
        /// <param name="guidCommandGroup">The identifier for menu command for <see cref="DesignerActionMethodItem">DesignerActionMethodItem</see> that will be invoked via the call to its Invoke method.</param>
        /// <param name="id">The command ID of the command.</param>
        /// <param name="methodHandler">Represents a method handler to invoke when the command is executed.</param>
        /// <param name="statusUpdater">Represents a method handler to invoke when the command is updated.</param>
        public DesignerActionCustomCommandItem(
            DesignerActionList actionList,
            string memberName,
            string displayName,
            Guid guidCommandGroup,
            int id,
            CommandStatusQuery methodHandler,
            CommandStateFactory statusUpdater)
            : base(actionList, memberName, displayName, guidCommandGroup, id, methodHandler, statusUpdater)
        {
        }

        /// <summary>
        /// Gets or sets the parent command ID.
        /// </summary>
        /// <value>The ID of parent command.</value>
        public int ParentCommandID
        {
            get
            {
                return this._parentCommandID;
            }

            set
            {
                this._parentCommandID = value;
            }
        }

        /// <summary>
        /// Gets or sets the icon for this command item.
        /// </summary>
        /// <value>An <see cref="Image">Image</see> that represents the icon of this command item.</value>
        public Image Icon
        {
            get
            {
                return this._image;
            }

            set
            {
                this._image = value;
            }
        }
    }
}
