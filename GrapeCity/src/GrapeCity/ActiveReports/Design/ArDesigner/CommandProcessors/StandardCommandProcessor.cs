/*
 * Maps keyboard shortcuts to designer command IDs and dispatches those IDs to per-instance
 * handlers that subclasses register in their constructors. The key map is static and shared by
 * every processor. ProcessCmdKey looks a key up there and forwards the key itself as the command
 * argument, so a handler such as the arrow-key one can tell which key fired. A processor with no
 * handler for a mapped command returns false, which leaves the key unhandled. State delegates run
 * on each GetCommandState call, so enabled and checked values reflect the current target.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors
{
	using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Design;
	using System.Windows.Forms;

	internal abstract class StandardCommandProcessor : ICommandProcessor
	{
		/// <summary>
		/// Filled once by the static constructor and read only by ProcessCmdKey.
		/// </summary>
		private static IDictionary<Keys, CommandID> _commandsMap;
		private readonly IDictionary<CommandID, Action<object>> _menuCommandHandlers;
		private readonly IDictionary<CommandID, Func<CommandState>> _stateHandlers;

		static StandardCommandProcessor()
		{
			InitializeStandardKeysMap();
		}

		protected StandardCommandProcessor()
		{
			_menuCommandHandlers = new Dictionary<CommandID, Action<object>>();
			_stateHandlers = new Dictionary<CommandID, Func<CommandState>>();
		}

		public bool ProcessCmdKey(Keys commandKey)
		{
			// Both lookups must succeed: an unmapped key, or a mapped command without a handler,
			// yields false.
			return _commandsMap.TryGetValue(commandKey, out var command) && ProcessMenuCommand(command, commandKey);
		}

		public bool ProcessMenuCommand(CommandID command, params object[] args)
		{
			if (_menuCommandHandlers.TryGetValue(command, out var handler))
			{
				// Only the first argument reaches the handler; with no arguments it receives null.
				object parameter = args.Length > 0 ? args[0] : null;
				handler(parameter);
				// Returns true once a handler exists, even when its execution condition is false
				// and nothing runs.
				return true;
			}

			return false;
		}

		public virtual CommandState GetCommandState(CommandID command)
		{
			// Null means no state handler was registered for the command.
			return _stateHandlers.TryGetValue(command, out var handler) ? handler() : null;
		}

		private static void InitializeStandardKeysMap()
		{
			// Several keys are written as bit combinations whose values equal named keys:
			// Back|Space is 8+32=40, the value of Keys.Down, so that row is Ctrl+Down. Up, Left
			// and Right follow the same pattern with Ctrl, Shift or both. LButton|Back|Shift is
			// Shift+Tab, LButton|MButton|Back|Alt is Alt+Enter, and ShiftKey|Space|Control is
			// Ctrl+D0.
			_commandsMap = new Dictionary<Keys, CommandID>
				{
					{Keys.B | Keys.Control, ARMenuCommands.Bold},
					{Keys.I | Keys.Control, ARMenuCommands.Italic},
					{Keys.U | Keys.Control, ARMenuCommands.Underline},
					{Keys.L | Keys.Control, ARMenuCommands.LeftJustify},
					{Keys.E | Keys.Control, ARMenuCommands.CenterJustify},
					{Keys.R | Keys.Control, ARMenuCommands.RightJustify},
					{Keys.J | Keys.Control, ARMenuCommands.FullJustify},

					{Keys.C | Keys.Control, StandardCommands.Copy},
					{Keys.V | Keys.Control, StandardCommands.Paste},
					{Keys.X | Keys.Control, StandardCommands.Cut},

					{Keys.A | Keys.Control, StandardCommands.SelectAll},
					{Keys.Z | Keys.Control, StandardCommands.Undo},
					{Keys.Y | Keys.Control, StandardCommands.Redo},
					{Keys.Delete, StandardCommands.Delete},

					{Keys.Down, ARMenuCommands.ArrowKey},
					{Keys.Back | Keys.Space | Keys.Control, ARMenuCommands.ArrowKey},
					{Keys.Back | Keys.Space | Keys.Shift, ARMenuCommands.ArrowKey},
					{Keys.Back | Keys.Space | Keys.Shift | Keys.Control, ARMenuCommands.ArrowKey},
					{Keys.Up, ARMenuCommands.ArrowKey},
					{Keys.RButton | Keys.MButton | Keys.Space | Keys.Control, ARMenuCommands.ArrowKey},
					{Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift, ARMenuCommands.ArrowKey},
					{Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Control, ARMenuCommands.ArrowKey},
					{Keys.Left, ARMenuCommands.ArrowKey},
					{Keys.LButton | Keys.MButton | Keys.Space | Keys.Control, ARMenuCommands.ArrowKey},
					{Keys.LButton | Keys.MButton | Keys.Space | Keys.Shift, ARMenuCommands.ArrowKey},
					{Keys.LButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Control, ARMenuCommands.ArrowKey},
					{Keys.Right, ARMenuCommands.ArrowKey},
					{Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space | Keys.Control, ARMenuCommands.ArrowKey},
					{Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift, ARMenuCommands.ArrowKey},
					{Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Control, ARMenuCommands.ArrowKey},

					{Keys.Tab, ARMenuCommands.ChangeSelection},
					{Keys.LButton | Keys.Back | Keys.Shift, ARMenuCommands.ChangeSelection},

					{Keys.Escape, ARMenuCommands.ParentSelection},
					{Keys.F2, ARMenuCommands.ToggleEditMode},
					{Keys.LButton | Keys.MButton | Keys.Back | Keys.Alt, ARMenuCommands.ToggleEditMode},

					{Keys.Add | Keys.Control, ARMenuCommands.ZoomIn},
					{Keys.LButton | Keys.RButton | Keys.Back | Keys.ShiftKey | Keys.Space | Keys.F17 | Keys.Control, ARMenuCommands.ZoomIn},

					{Keys.Subtract | Keys.Control, ARMenuCommands.ZoomOut},
					{Keys.LButton | Keys.MButton | Keys.Back | Keys.ShiftKey | Keys.Space | Keys.F17 | Keys.Control, ARMenuCommands.ZoomOut},

					{Keys.ShiftKey | Keys.Space | Keys.Control, ARMenuCommands.ZoomActual},
					{Keys.NumPad0 | Keys.Control, ARMenuCommands.ZoomActual},

					{Keys.F11 | Keys.Shift, GrapeCity.ActiveReports.Design.Win.Internal.ReportDesignerCommands.InsertFixedPage}
				};
		}

		protected void AddMenuCommandHandler(CommandID id, Action<object> handler) => AddMenuCommandHandler(id, handler, ConstantFunc(true));

		protected void AddMenuCommandHandler(CommandID id, Action<object> handler, Func<bool> execCondition)
		{
			var exec = handler;
			// Dictionary.Add throws on a repeated ID, so each command gets at most one menu
			// handler per processor.
			_menuCommandHandlers.Add(id, (p) =>
			{
				// The condition is evaluated each time the command runs, not when it is
				// registered.
				if (execCondition())
				{
					exec(p);
				}
			});
		}

		protected void AddStateHandler<T>(CommandID id, Func<bool> enabled, Func<T> getter)
		{
			_stateHandlers.Add(id, () => new CommandState(enabled(), getter()));
		}

		protected void AddStateHandler<T>(CommandID id, Func<bool> visible, Func<bool> enabled, Func<T> getter)
		{
			_stateHandlers.Add(id, () => new CommandState(visible(), enabled(), getter()));
		}

		/// <summary>
		/// Builds a delegate that returns the given value, used for fixed enabled or checked
		/// states.
		/// </summary>
		protected static Func<T> ConstantFunc<T>(T value) => () => value;

		public bool CanProcessCommand(CommandID id)
		{
			// Only state handlers are checked, so a command registered with just a menu handler
			// reports false here.
			return _stateHandlers.ContainsKey(id);
		}
	}
}
