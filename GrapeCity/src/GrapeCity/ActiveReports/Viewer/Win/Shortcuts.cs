/*
 * Maps key combinations to viewer commands and runs them through the toolbar view model.
 * ToolbarShortcutsStorage builds a fixed table at construction and turns each command into an
 * Action that checks the matching toolbar command's CanExecute before calling Execute. Lookup by
 * keys returns the first enabled entry for a combination, lookup by command ignores the enabled
 * flag, and EnableShortcutCommand toggles every key bound to a command. The table keeps only the
 * first entry per key and returns the first entry per command, so the order of registration
 * decides both.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	/// <summary>
	/// One key combination bound to a command; several instances can share a command, as ZoomIn
	/// does with Ctrl+Add and Ctrl+Oemplus.
	/// </summary>
	public sealed class ViewerShortcut
	{
		/// <summary>
		/// Mutable so EnableShortcutCommand can switch it; only the lookup by keys honours it.
		/// </summary>
		internal bool Enable;
		/// <summary>
		/// Null when GetShortcutCommand has no case for the command.
		/// </summary>
		internal Action Action;

		internal ViewerShortcut(Keys keys, ViewerCommand viewerCommand, Action action, bool enable = true)
		{
			ViewerCommand = viewerCommand;
			Keys = keys;
			Enable = enable;
			Action = action;
		}
		public ViewerCommand ViewerCommand { get; }
		public Keys Keys { get; }
	}

	internal class ToolbarShortcutsStorage
	{
		List<ViewerShortcut> _viewerShortcuts;
		ToolbarViewModel _toolbar;

		internal ToolbarShortcutsStorage(ToolbarViewModel toolbar)
		{
			_viewerShortcuts = new List<ViewerShortcut>();
			_toolbar = toolbar;
			// This must come after _toolbar is set, because building the table reads each command
			// object from the toolbar now, and the actions keep the objects read at this point.
			InitializeShortcutTable();
		}

		Action SafeExecuteCommand(IDelegateCommand cmd)
		{
			return SafeExecuteCommand(cmd, null);
		}

		Action SafeExecuteCommand(IDelegateCommand cmd, object param)
		{
			// The returned Action checks CanExecute on every invocation rather than once here, so
			// a key press does nothing while the command is unavailable; param is captured once
			// and the same object is passed to every call.
			return () =>
			{
				if (cmd.CanExecute(param))
				{
					cmd.Execute(param);
				}
			};
		}

		void InitializeShortcutTable()
		{
			// Keys.Prior and Keys.Next are Page Up and Page Down. Registration order matters: a
			// repeated key combination is dropped, and a command with two keys reports the one
			// registered first.
			AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.P, ViewerCommand.Print, GetShortcutCommand(ViewerCommand.Print)));
			AddShortcutCommand(new ViewerShortcut(Keys.Prior, ViewerCommand.GoPreviousPage, GetShortcutCommand(ViewerCommand.GoPreviousPage)));
			AddShortcutCommand(new ViewerShortcut(Keys.Next, ViewerCommand.GoNextPage, GetShortcutCommand(ViewerCommand.GoNextPage)));
			AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.T, ViewerCommand.ToggleTOC, GetShortcutCommand(ViewerCommand.ToggleTOC)));
			AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.F, ViewerCommand.DisplayFindDialog, GetShortcutCommand(ViewerCommand.DisplayFindDialog)));
			AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.Home, ViewerCommand.GoFirstPage, GetShortcutCommand(ViewerCommand.GoFirstPage)));
			AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.End, ViewerCommand.GoLastPage, GetShortcutCommand(ViewerCommand.GoLastPage)));
			AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.Right, ViewerCommand.GoHistoryNext, GetShortcutCommand(ViewerCommand.GoHistoryNext)));
			AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.Left, ViewerCommand.GoHistoryBack, GetShortcutCommand(ViewerCommand.GoHistoryBack)));
			// Keys.Add is the numeric keypad plus and Keys.Oemplus the main keyboard one; both are
			// kept because their Keys values differ.
			AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.Add, ViewerCommand.ZoomIn, GetShortcutCommand(ViewerCommand.ZoomIn)));
			AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.Oemplus, ViewerCommand.ZoomIn, GetShortcutCommand(ViewerCommand.ZoomIn)));
			AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.Subtract, ViewerCommand.ZoomOut, GetShortcutCommand(ViewerCommand.ZoomOut)));
			AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.OemMinus, ViewerCommand.ZoomOut, GetShortcutCommand(ViewerCommand.ZoomOut)));
			AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.D0, ViewerCommand.ZoomReset, GetShortcutCommand(ViewerCommand.ZoomReset)));
			AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.NumPad0, ViewerCommand.ZoomReset, GetShortcutCommand(ViewerCommand.ZoomReset)));
			AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.M, ViewerCommand.SetViewTypeContinuous, GetShortcutCommand(ViewerCommand.SetViewTypeContinuous)));
			AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.S, ViewerCommand.SetViewTypeSinglePage, GetShortcutCommand(ViewerCommand.SetViewTypeSinglePage)));
			AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.I, ViewerCommand.SetViewTypeMultiPage, GetShortcutCommand(ViewerCommand.SetViewTypeMultiPage)));
			AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.O, ViewerCommand.OpenReport, GetShortcutCommand(ViewerCommand.OpenReport)));
			AddShortcutCommand(new ViewerShortcut(Keys.F5, ViewerCommand.RefreshReport, GetShortcutCommand(ViewerCommand.RefreshReport)));
			AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.G, ViewerCommand.FocusOnPageNumber, GetShortcutCommand(ViewerCommand.FocusOnPageNumber)));
			AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.C, ViewerCommand.CopySelection, GetShortcutCommand(ViewerCommand.CopySelection)));
		}

		internal ViewerShortcut GetViewerShortcut(Keys keys)
		{
			// Returns null when no entry has exactly these keys or when the matching entry is
			// disabled; modifiers must match too, so Keys.P alone does not find Ctrl+P.
			return _viewerShortcuts.FirstOrDefault(by => (by.Keys == keys) && by.Enable);
		}

		internal ViewerShortcut GetViewerShortcut(ViewerCommand command)
		{
			// Ignores Enable; for ZoomIn this returns the Ctrl+Add entry because it was registered
			// before Ctrl+Oemplus.
			return _viewerShortcuts.FirstOrDefault(by => by.ViewerCommand == command);
		}

		internal IEnumerable<ViewerShortcut> GetViewerShortcuts()
		{
			if(_viewerShortcuts == null)
				return new List<ViewerShortcut>();
			// Returns the stored list itself, not a copy, so later Enable changes show through it.
			return _viewerShortcuts;
		}

		internal void EnableShortcutCommand(ViewerCommand command, bool value)
		{
			// Affects every key bound to the command; disabling ZoomOut, for example, switches off
			// both Ctrl+Subtract and Ctrl+OemMinus.
			foreach (var shortcut in _viewerShortcuts.Where(by => by.ViewerCommand == command))
				shortcut.Enable = value;
		}

		/// <summary>
		/// Only the first shortcut for each key combination is stored. A later one with the same keys
		/// is not added, whatever its command.
		/// </summary>
		void AddShortcutCommand(ViewerShortcut viewerShortcut)
		{
			if (_viewerShortcuts.FirstOrDefault(by => by.Keys == viewerShortcut.Keys) == null)
				_viewerShortcuts.Add(viewerShortcut);
		}

		Action GetShortcutCommand(ViewerCommand command)
		{
			switch (command)
			{
				case ViewerCommand.Print:
					return SafeExecuteCommand(_toolbar.Print);
				case ViewerCommand.GoPreviousPage:
					return SafeExecuteCommand(_toolbar.GoPreviousPage);
				case ViewerCommand.GoNextPage:
					return SafeExecuteCommand(_toolbar.GoNextPage);
				case ViewerCommand.ToggleTOC:
					return SafeExecuteCommand(_toolbar.ToggleTOC);
				case ViewerCommand.DisplayFindDialog:
					return SafeExecuteCommand(_toolbar.DisplayFindDialog);
				case ViewerCommand.GoFirstPage:
					return SafeExecuteCommand(_toolbar.GoFirstPage);
				case ViewerCommand.GoLastPage:
					return SafeExecuteCommand(_toolbar.GoLastPage);
				case ViewerCommand.GoHistoryNext:
					return SafeExecuteCommand(_toolbar.GoHistoryNext);
				case ViewerCommand.GoHistoryBack:
					return SafeExecuteCommand(_toolbar.GoHistoryBack);
				case ViewerCommand.ZoomIn:
					return SafeExecuteCommand(_toolbar.ZoomIn);
				case ViewerCommand.ZoomOut:
					return SafeExecuteCommand(_toolbar.ZoomOut);
				case ViewerCommand.ZoomReset:
					return SafeExecuteCommand(_toolbar.ZoomReset);
				case ViewerCommand.SetViewTypeContinuous:
					return SafeExecuteCommand(_toolbar.SetViewType, new ViewTypeParameters(ViewType.Continuous));
				case ViewerCommand.SetViewTypeSinglePage:
					return SafeExecuteCommand(_toolbar.SetViewType, new ViewTypeParameters(ViewType.SinglePage));
				case ViewerCommand.SetViewTypeMultiPage:
					return SafeExecuteCommand(_toolbar.SetViewType, new ViewTypeParameters(ViewType.MultiPage, 2, 2));
				case ViewerCommand.OpenReport:
					return SafeExecuteCommand(_toolbar.OpenReport);
				case ViewerCommand.RefreshReport:
					return SafeExecuteCommand(_toolbar.RefreshReport);
				case ViewerCommand.FocusOnPageNumber:
					return SafeExecuteCommand(_toolbar.FocusOnPageNumber);
				case ViewerCommand.CopySelection:
					return SafeExecuteCommand(_toolbar.CopySelection);
			}
			// Reached for any command without a case above; the shortcut then carries a null
			// Action.
			return null;
		}
	}
}
