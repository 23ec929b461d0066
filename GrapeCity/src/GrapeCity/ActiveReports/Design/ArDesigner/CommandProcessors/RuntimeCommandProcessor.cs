/*
 * Reports every key and menu command as handled without acting on it, and reports every command
 * state as disabled.
 */
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors
{
	sealed internal class RuntimeCommandProcessor : ICommandProcessor
	{
		public bool ProcessCmdKey(Keys cmd)
		{
			return true;
		}

		public bool ProcessMenuCommand(CommandID cmd, params object[] args)
		{
			return true;
		}

		public CommandState GetCommandState(CommandID cmd)
		{
			return new CommandState(false);
		}
	}
}
