/*
 * Builds the report designer's command set, registers it with an IMenuCommandService and gives
 * some commands their first enabled and checked states. The constructor hands the service to the
 * base class and keeps the end-user flag. InitializeMenuCommandService first removes any commands
 * this dispatcher registered earlier. It then creates a MenuCommand for each listed ID through
 * CreateMenuCommand, so every invoke reaches the one actionHandler with that command's ID. After
 * the whole list is added to the service, states are set by looking IDs up in the service. Later
 * state changes go through the base class's UpdateCommandState overloads, which walk the same
 * list, and Dispose unregisters the list.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	/// <summary>
	/// Registers the report designer's commands with the IDE menu command service and sets their
	/// first enabled and checked states.
	/// </summary>
	internal sealed class MenuCommandDispatcher : MenuCommandDispatcherBase
	{
		/// <summary>
		/// Readonly, so every call to InitializeMenuCommandService on this instance makes the same
		/// choice about the color dialog commands.
		/// </summary>
		private readonly bool _isEndUserDesigner;

		/// <summary>
		/// The service is passed to the base class unchecked; a null service makes
		/// InitializeMenuCommandService return at once.
		/// </summary>
		public MenuCommandDispatcher(IMenuCommandService mcs, bool isEndUserDesigner) : base(mcs)
		{
			_isEndUserDesigner = isEndUserDesigner;
		}

		/// <summary>
		/// Does nothing without a command service; otherwise it rebuilds the whole command set, so
		/// calling it twice does not register duplicates.
		/// </summary>
		public override void InitializeMenuCommandService(Action<CommandID> actionHandler)
		{
			// Because _mcs is readonly, a null service here means the list is never filled, so the
			// list-wide UpdateCommandState has nothing to walk and Dispose removes nothing.
			if (_mcs == null)
				return;

			// Must run before the list is refilled, because RemoveCommands works through the
			// current list and then clears it.
			RemoveCommands();

			// Standard behaviour commands
			_menuCommands.Add(CreateMenuCommand(StandardCommands.BringToFront, actionHandler));
			// Each entry closes over its own ID, so the order of these lines only sets the order
			// of the AddCommand calls and of the list-wide state updates.
			_menuCommands.Add(CreateMenuCommand(StandardCommands.SendToBack, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.EditOle, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.Cut, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.Copy, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.Paste, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.Delete, actionHandler));
			_menuCommands.Add(CreateMenuCommand(MenuCommands.KeyNudgeLeft, actionHandler));
			_menuCommands.Add(CreateMenuCommand(MenuCommands.KeyNudgeRight, actionHandler));
			_menuCommands.Add(CreateMenuCommand(MenuCommands.KeyNudgeUp, actionHandler));
			_menuCommands.Add(CreateMenuCommand(MenuCommands.KeyNudgeDown, actionHandler));
			_menuCommands.Add(CreateMenuCommand(MenuCommands.KeyMoveLeft, actionHandler));
			_menuCommands.Add(CreateMenuCommand(MenuCommands.KeyMoveRight, actionHandler));
			_menuCommands.Add(CreateMenuCommand(MenuCommands.KeyMoveUp, actionHandler));
			_menuCommands.Add(CreateMenuCommand(MenuCommands.KeyMoveDown, actionHandler));
			_menuCommands.Add(CreateMenuCommand(MenuCommands.KeySizeWidthDecrease, actionHandler));
			_menuCommands.Add(CreateMenuCommand(MenuCommands.KeySizeWidthIncrease, actionHandler));
			_menuCommands.Add(CreateMenuCommand(MenuCommands.KeySizeHeightIncrease, actionHandler));
			_menuCommands.Add(CreateMenuCommand(MenuCommands.KeySizeHeightDecrease, actionHandler));
			_menuCommands.Add(CreateMenuCommand(MenuCommands.KeyNudgeWidthDecrease, actionHandler));
			_menuCommands.Add(CreateMenuCommand(MenuCommands.KeyNudgeWidthIncrease, actionHandler));
			_menuCommands.Add(CreateMenuCommand(MenuCommands.KeyNudgeHeightIncrease, actionHandler));
			_menuCommands.Add(CreateMenuCommand(MenuCommands.KeyNudgeHeightDecrease, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.SelectAll, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.InsertReportHF, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.InsertGroupHF, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.InsertPageHF, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.FormatBorder, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.AlignToGrid, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.SizeToGrid, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.Bold, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.Italic, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.Underline, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.LeftJustify, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.RightJustify, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.CenterJustify, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.FullJustify, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.ReorderGroups, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.Undo, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.Redo, actionHandler));
			// The end-user designer leaves out the color dialog commands, so they are never
			// registered or updated there.
			if (!_isEndUserDesigner)
			{
				_menuCommands.Add(CreateMenuCommand(ARMenuCommands.ForeColorDlg, actionHandler));
				_menuCommands.Add(CreateMenuCommand(ARMenuCommands.BackColorDlg, actionHandler));
			}
			// The commands from here to the end of the list are registered in both designer modes.
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.ReportSaveLayout, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.ReportLoadLayout, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.ReportEditDataSource, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.ReportEditSettings, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.ReportWizard, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.ZoomOut, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.ZoomIn, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.InsertField, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.AlignLeft, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.AlignRight, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.AlignTop, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.AlignBottom, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.AlignHorizontalCenters, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.AlignVerticalCenters, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.SizeToControlWidth, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.SizeToControlHeight, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.SizeToControl, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.HorizSpaceMakeEqual, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.HorizSpaceIncrease, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.HorizSpaceDecrease, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.HorizSpaceConcatenate, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.VertSpaceMakeEqual, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.VertSpaceIncrease, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.VertSpaceDecrease, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.VertSpaceConcatenate, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.Bullets, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.Indent, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.Outdent, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.LockControls, actionHandler));
			// GridMode and the toggles after it get their first enabled and checked states only
			// after registration, from GridSettings2 read at that moment.
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.GridMode, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.ToggleViewGrid, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.ToggleSnapToLines, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.ToggleSnapToGrid, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.ToggleDimensionLines, actionHandler));
			_menuCommands.Add(CreateMenuCommand(MenuCommands.KeySelectNext, actionHandler));
			_menuCommands.Add(CreateMenuCommand(MenuCommands.KeySelectPrevious, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.CenterHorizontally, actionHandler));
			_menuCommands.Add(CreateMenuCommand(StandardCommands.CenterVertically, actionHandler));
			// Both mouse modes are registered, but nothing below sets a check on either, so both
			// stay unchecked until UpdateCommandState assigns their state.
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.MouseModeSelect, actionHandler));
			_menuCommands.Add(CreateMenuCommand(ARMenuCommands.MouseModePan, actionHandler));

			// Commands are added to the service only after the list is complete; the state
			// settings below find them through the service, so they must come after this loop.
			foreach (var mcmd in _menuCommands)
			{
				// RemoveCommands took out only this dispatcher's own earlier instances, so an ID
				// that another owner registered is still in the service when this runs.
				_mcs.AddCommand(mcmd);
			}

			// Zoom out starts disabled and zoom in enabled; the zoom commands are updated later
			// through UpdateCommandState.
			SetCommandEnabled(ARMenuCommands.ZoomOut, false);
			SetCommandEnabled(ARMenuCommands.ZoomIn, true);
			// The Set helpers look each ID up in the service and skip any ID it does not hold, so
			// a command left out, such as the color dialogs in the end-user designer, causes no
			// error.
			SetCommandEnabled(ARMenuCommands.ToggleViewGrid, true);

			// Toggle checks mirror the current global grid settings, so the menu matches the grid
			// shown when the designer opens.
			SetCommandChecked(ARMenuCommands.ToggleViewGrid, GridSettings2.DrawGrid);
			// GridMode is enabled but given no check here; its check comes only from later
			// UpdateCommandState calls.
			SetCommandEnabled(ARMenuCommands.GridMode, true);
			SetCommandEnabled(ARMenuCommands.ToggleDimensionLines, true);
			// Example: with GridSettings2.ShowDimensionLines true when this runs, the
			// dimension-lines command opens checked; a later change to the setting is not picked
			// up until the state is updated again.
			SetCommandChecked(ARMenuCommands.ToggleDimensionLines, GridSettings2.ShowDimensionLines);
			SetCommandEnabled(ARMenuCommands.ToggleSnapToGrid, true);
			SetCommandChecked(ARMenuCommands.ToggleSnapToGrid, GridSettings2.SnapGrid);
			SetCommandEnabled(ARMenuCommands.ToggleSnapToLines, true);
			SetCommandChecked(ARMenuCommands.ToggleSnapToLines, GridSettings2.SnapLines);

			// Commands not set in this method keep the MenuCommand defaults, enabled and
			// unchecked, until UpdateCommandState assigns their state.
			SetCommandEnabled(StandardCommands.BringToFront, true);
			SetCommandEnabled(StandardCommands.SendToBack, true);
		}
	}
}
