using System;
using System.ComponentModel.Design;
using System.Collections;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using MethodHandler = global::GrapeCity.ActiveReports.Design.DdrDesigner.Actions.MenuCommandHandler;
	using StatusUpdater = global::GrapeCity.ActiveReports.Design.DdrDesigner.Actions.MenuStatusCheck;
	/// <summary>
	/// Associates a type and member name for a method that can be invoked from a <see cref="DesignerActionList" /> in addition to 
	/// status information that allows the project system to update the state of the item.
	/// </summary>
	internal class StatusAwareMethodItem : GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionMethodItem
	{
		private bool visible;
		private bool latched;
		private bool enabled;

		private readonly MethodHandler methodHandler;
		/// <summary>
		/// May be null; the three flags then stay at their constructor values for the item's whole
		/// lifetime.
		/// </summary>
		private readonly StatusUpdater statusUpdater;


		/// <summary>
		/// Initializes a new instance of the <see cref="StatusAwareMethodItem" /> class by using the type of the action list, the name of the method, the display name, the command, status information, and event handlers.
		/// </summary>
		/// <param name="actionList">The action list that defines the task.</param>
		/// <param name="memberName">The name of the method in the associated <see cref="DesignerActionList" />.</param>
		/// <param name="displayName">The user visible name of the designer action.</param>
		/// <param name="visible">Whether the item is initially visible.</param>
		/// <param name="latched">Defines the display settings of the item that will be shown by the Properties window. Typically, you provide a value of <b>true</b> to toggle items, such as bold and italics. Use a value of <b>false</b> for non-toggleable items, such as the cut or copy buttons.</param>
		/// <param name="methodHandler">The object that handles the method commands.</param>
		/// <param name="statusUpdater">The that updates the status information. This parameter can be <b>null</b>.</param>
		public StatusAwareMethodItem(GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList actionList, string memberName, string displayName, 
			Guid guidCommandGroup, int id, bool visible, bool latched, MethodHandler methodHandler, StatusUpdater statusUpdater) 
			: base(actionList, memberName, displayName, guidCommandGroup, id)
		{
			// Enabled has no constructor parameter; it starts as true and changes only when the
			// status updater reports a new state.
			enabled = true;
			this.visible = visible;
			this.latched = latched;
			this.methodHandler = methodHandler;
			this.statusUpdater = statusUpdater;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StatusAwareMethodItem" /> class by using the type of the action list, the name of the method, the display name, the command, and the method handler.
		/// </summary>
		/// <param name="actionList">The action list that defines the task.</param>
		/// <param name="memberName">The name of the method in the associated <see cref="DesignerActionList" />.</param>
		/// <param name="displayName">The user visible name of the designer action.</param>
		/// <param name="methodHandler">The object that handles the method commands.</param>
		public StatusAwareMethodItem(GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList actionList, string memberName, string displayName, 
			Guid guidCommandGroup, int id, MethodHandler methodHandler) 
			: this(actionList, memberName, displayName, guidCommandGroup, id, true, false, methodHandler, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StatusAwareMethodItem" /> class by using the type of the action list, the name of the method, the display name, the command, and event handlers.
		/// </summary>
		/// <param name="actionList">The action list that defines the task.</param>
		/// <param name="memberName">The name of the method in the associated <see cref="DesignerActionList" />.</param>
		/// <param name="displayName">The user visible name of the designer action.</param>
		/// <param name="methodHandler">The object that handles the method commands.</param>
		/// <param name="statusUpdater">The that updates the status information. This parameter can be <b>null</b>.</param>
		public StatusAwareMethodItem(GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList actionList, string memberName, string displayName, 
			Guid guidCommandGroup, int id, MethodHandler methodHandler, StatusUpdater statusUpdater) 
			: this(actionList, memberName, displayName, guidCommandGroup, id, true, false, methodHandler, statusUpdater)
		{
		}

		/// <summary>
		/// Gets a value indicating whether the method is shown in the light bulb user interface or Properties window.
		/// </summary>
		/// <value><b>true </b>if the item is visible; otherwise, <b>false</b>.</value>
		public bool Visible 
		{
			get 
			{
				// Every read asks the updater again, so the getter reports live state and also
				// overwrites the other two cached flags.
				this.UpdateCommandStatus();
				return visible;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the method is toggled.
		/// </summary>
		/// <value><b>true </b>if the item is in a permanent pressed state; otherwise, <b>false</b>.</value>
		public bool Latched 
		{
			get 
			{
				this.UpdateCommandStatus();
				return latched;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the method can be called.
		/// </summary>
		/// <value><b>true</b> if the item is enabled; otherwise, <b>false</b>.</value>
		public bool Enabled 
		{
			get 
			{
				this.UpdateCommandStatus();
				return this.enabled;
			}
		}

		/// <summary>
		/// Executes the command through the method handler.
		/// </summary>
		/// <param name="commandID">The command being executed.</param>
		/// <param name="paramsIn">The input parameters of the command.</param>
		/// <param name="paramsOut">The output parameters of the command.</param>
		/// <returns>The result of the execution.</returns>
		public CommandStatus Execute(CommandID commandID, System.Collections.ICollection paramsIn, out System.Collections.ICollection paramsOut) 
		{
			// Without a handler the command is reported as unsupported, and the action list's
			// execution context is not touched.
			if (methodHandler == null) 
			{
				paramsOut = null;
				return CommandStatus.UnsupportedCommand;
			}
			// The push and pop are paired by finally so the context stack stays balanced even if
			// the handler throws.
			this.ActionList.PushExecutionContext(commandID);
			try 
			{
				return methodHandler(paramsIn, out paramsOut);
			} 
			finally 
			{
				this.ActionList.PopExecutionContext();
			}
		}


		private void UpdateCommandStatus () 
		{
			if (statusUpdater != null) 
			{
				// These constructors always supply a CommandID; only the id part is passed, so the
				// updater cannot tell command groups apart.
				CommandState commandState = statusUpdater(this.CommandID.ID);
				this.enabled = commandState.Enabled;
				this.latched = commandState.Latched;
				this.visible = commandState.Visible;
			}
		}
	}
}
