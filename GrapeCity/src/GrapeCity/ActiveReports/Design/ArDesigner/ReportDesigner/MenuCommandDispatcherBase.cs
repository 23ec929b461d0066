/*
 * Keeps a list of the MenuCommand objects that a subclass registers with the designer's
 * IMenuCommandService, and syncs their Enabled, Visible and Checked flags from a CommandState
 * getter. Subclasses fill _menuCommands in InitializeMenuCommandService, using CreateMenuCommand
 * to route each command's invoke back to a handler with its CommandID. Dispose removes from the
 * service only the listed commands whose registered instance is still the same object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	internal abstract class MenuCommandDispatcherBase : IDisposable
	{
		protected readonly IMenuCommandService _mcs;
		protected readonly IList<MenuCommand> _menuCommands;

		protected MenuCommandDispatcherBase(IMenuCommandService mcs)
		{
			_mcs = mcs;
			_menuCommands = new List<MenuCommand>();
		}

		public abstract void InitializeMenuCommandService(Action<CommandID> actionHandler);

		public void UpdateCommandState(CommandID commandId, Converter<CommandID, CommandState> commandStateGetter)
		{
			var mcmd = _mcs.FindCommand(commandId);
			if (mcmd == null)
				return;

			CommandState state = commandStateGetter(mcmd.CommandID);
			// A null state disables and hides the command.
			mcmd.Enabled = state != null && state.Enabled;
			mcmd.Visible = state != null && state.Visible;

			try
			{
				// Color values are never read as a check state; other values go through
				// Convert.ToBoolean, and ones it cannot cast or parse leave the command unchecked.
				mcmd.Checked = state != null && !(state.Value is System.Drawing.Color) && Convert.ToBoolean(state.Value);
			}
			catch (InvalidCastException)
			{
				mcmd.Checked = false;
			}
			catch (FormatException)
			{
				mcmd.Checked = false;
			}
		}

		/// <summary>
		/// Updates only the commands this dispatcher has listed, not every command in the service.
		/// </summary>
		public void UpdateCommandState(Converter<CommandID, CommandState> commandStateGetter)
		{
			foreach (MenuCommand mcmd in _menuCommands)
			{
				UpdateCommandState(mcmd.CommandID, commandStateGetter);
			}
		}

		protected static MenuCommand CreateMenuCommand(CommandID commandId, Action<CommandID> actionHandler)
		{
			// The command id is captured, so one handler can serve many commands; the result is
			// neither added to the service nor listed here.
			return new MenuCommand((object sender, EventArgs args) => actionHandler(commandId), commandId);
		}

		protected void RemoveCommands()
		{
			foreach (MenuCommand mcmd in _menuCommands)
			{
				MenuCommand oldMcmd = _mcs.FindCommand(mcmd.CommandID);
				// Removes a command only if the service still holds this same instance for its id,
				// so a command registered under that id by another owner stays.
				if (oldMcmd != null && ReferenceEquals(oldMcmd, mcmd))
					_mcs.RemoveCommand(mcmd);
			}

			// The list is cleared even for commands that were not removed.
			_menuCommands.Clear();
		}

		protected void SetCommandEnabled(CommandID cmdId, bool enabled)
		{
			// These helpers act on any command the service holds for the id, listed here or not,
			// and do nothing if none is found.
			var cmd = _mcs.FindCommand(cmdId);
			if (cmd != null)
			{
				cmd.Enabled = enabled;
			}
		}

		protected void SetCommandChecked(CommandID cmdId, bool check)
		{
			var cmd = _mcs.FindCommand(cmdId);
			if (cmd != null)
			{
				cmd.Checked = check;
			}
		}

		public void Dispose()
		{
			RemoveCommands();
		}
	}
}
