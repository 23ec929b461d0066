/*
 * Maps designer actions either onto direct ReportDesigner dialog calls or onto menu commands run
 * through the designer's CommandProcessor, and reports whether each action is visible, checked or
 * enabled. ExecuteAction asks QueryActionEnabled before opening a dialog. For every other action
 * it reads the command state itself and runs the command only if that state exists and is enabled.
 * QueryActionChecked and QueryActionEnabled answer a few actions from designer properties and fall
 * back to the same command-state lookup for the rest. All three command paths share one lazily
 * built action-to-command table. An action handled neither by a switch case nor by that table does
 * nothing when executed and reports unchecked and disabled.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using System.Collections.Generic;
using System.ComponentModel.Design;
using StandardCommands = System.ComponentModel.Design.StandardCommands;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	/// <summary>
	/// Provides useful extension methods for ReportDesigner.
	/// </summary>
	public static class ReportDesignerCommandsExtensions
	{
		/// <summary>
		/// Cache of the action-to-command table: null until the first GetActionMap call builds it,
		/// then reused by every later call and never reset by this class.
		/// </summary>
		private static Dictionary<DesignerAction, CommandID> _actionsMap;

		/// <summary>
		/// Executes the command that is specified in the <see cref="DesignerAction"/> enumeration.
		/// </summary>
		/// <param name="designer">The ReportDesigner.</param>
		/// <param name="action">The command.</param>
		/// <param name="parameter">An object that holds arguments needed for executing the action.</param>
		public static void ExecuteAction(this ReportDesigner designer, DesignerAction action, object parameter)
		{
			switch (action)
			{
				case DesignerAction.OpenOutputFormatDialog:
					// When the dialog is disabled, break leaves the switch without reaching the
					// default branch, so the action is ignored rather than tried as a menu
					// command.
					if (!QueryActionEnabled(designer, action))
						break;

					designer.OpenOutputFormatDialog();
					// Returning here keeps the dialog actions from also being looked up in the
					// command table.
					return;
				// The chart actions are always reported enabled by QueryActionEnabled, so the
				// chart dialog itself decides what to do with the current selection.
				case DesignerAction.OpenChartCustomize:
					if (!QueryActionEnabled(designer, action))
						break;
					// The caller's parameter is handed to the chart dialog unchanged.
					designer.OpenChartCustomize(parameter);
					return;
				case DesignerAction.OpenChartWizard:
					if (!QueryActionEnabled(designer, action))
						break;
					designer.OpenChartWizard(parameter);
					return;
				default:
					// Any other action is looked up in the table, and an action with no entry is
					// silently ignored.
					CommandID commandID;
					if (GetActionMap().TryGetValue(action, out commandID))
					{
						// A null state is treated like a disabled command, so executing an
						// unavailable action does nothing instead of raising an error.
						var state = designer.CommandProcessor.GetCommandState(commandID);
						// ProcessMenuCommand takes an argument array, so the single parameter is
						// wrapped in a one-element array; a null parameter becomes an array
						// holding null.
						if (state != null && state.Enabled)
							designer.CommandProcessor.ProcessMenuCommand(commandID, new[] { parameter });
					}
					break;
			}
		}

		/// <summary>
		/// Returns a value that indicates whether the specified command is visible in the designer.
		/// </summary>
		/// <param name="designer">The ReportDesigner.</param>
		/// <param name="action">The command.</param>
		/// <returns><c>true</c> if the specified command is visible; <c>false</c> otherwise.</returns>
		public static bool QueryActionVisible(this ReportDesigner designer, DesignerAction action)
		{
            // The result depends only on the action and never reads the designer, so it also works
            // with a null designer. The six hidden actions include the three wizards that
            // QueryActionEnabled always reports disabled, and every other action, mapped or not,
            // is reported visible.
            return action switch
            {
                DesignerAction.ReportSlicers or DesignerAction.ReportParts or DesignerAction.ConvertToMaster or DesignerAction.OpenTableWizard or DesignerAction.OpenTablixWizard or DesignerAction.OpenDataRegionWizard => false,
                _ => true,
            };
        }

		/// <summary>
		/// Returns a value that determines whether the specified command is in the selected state.
		/// </summary>
		/// <param name="designer">The ReportDesigner.</param>
		/// <param name="action">The command.</param>
		/// <returns><c>true</c> if the specified command is in the selected state; otherwise <c>false</c>.</returns>
		public static bool QueryActionChecked(this ReportDesigner designer, DesignerAction action)
		{
			// A null designer gives false before any tab flag or command state is read.
			if (designer == null)
				return false;

			switch (action)
			{
				// The three edit-tab actions count as checked when their tab is the active one;
				// their command state is not consulted.
				case DesignerAction.EditDesigner:
					return designer.DesignerTabActive;
				case DesignerAction.EditScript:
					return designer.ScriptTabActive;
				case DesignerAction.EditPreview:
					return designer.PreviewTabActive;
			}

			CommandID commandID;
			if (GetActionMap().TryGetValue(action, out commandID))
			{
				var state = designer.CommandProcessor.GetCommandState(commandID);
				// Only a boolean command value counts, so a state whose Value is null or of
				// another type reads as unchecked.
				if (state != null && state.Value is bool)
					return (bool)state.Value;
			}
			return false;
		}

		/// <summary>
		/// Returns a value that determines whether the specified command is enabled.
		/// </summary>
		/// <param name="designer">The ReportDesigner.</param>
		/// <param name="action">The command.</param>
		/// <returns><c>true</c> if the specified command is enabled; otherwise, <c>false</c>.</returns>
		public static bool QueryActionEnabled(this ReportDesigner designer, DesignerAction action)
		{
			// Unlike QueryActionChecked, there is no null check here: the fixed cases work with
			// any designer, but the table lookup reads designer.CommandProcessor, so mapped
			// actions need a non-null designer.
			switch (action)
			{
				// These actions are always enabled; apart from the chart dialogs, ExecuteAction
				// handles none of them here, so unless they are in the map, executing them does nothing.
				case DesignerAction.OpenChartCustomize:
				case DesignerAction.OpenChartWizard:
				case DesignerAction.EditScript:
				case DesignerAction.EditPreview:
				case DesignerAction.EditDesigner:
				case DesignerAction.ReportQueryDesigner:
				case DesignerAction.OpenChartsSample:
				case DesignerAction.OpenGaugesSample:
					return true;
				// The three wizards are always disabled, matching their hidden state in
				// QueryActionVisible. They are also absent from the table, so ExecuteAction does
				// nothing for them.
				case DesignerAction.OpenTableWizard:
				case DesignerAction.OpenTablixWizard:
				case DesignerAction.OpenDataRegionWizard:
					return false;
				// ExecuteAction uses this same check before it opens the output format dialog.
				case DesignerAction.OpenOutputFormatDialog:
					return designer.CanOpenOutputFormatDialog();
			}

			CommandID commandID;
			if (GetActionMap().TryGetValue(action, out commandID))
			{
				// Other actions take Enabled from the command state; an unmapped action or a
				// missing state gives false.
				var state = designer.CommandProcessor.GetCommandState(commandID);
				if (state != null)
					return state.Enabled;
			}
			return false;
		}

		/// <summary>
		/// Builds the table on first use and returns the cached instance afterwards, so all queries
		/// share one dictionary. Keys must be unique or the initializer throws, but several actions
		/// may share a command: FormatBringToFront and FormatOrderBringToFront both run
		/// BringToFront, and the two send-to-back actions both run SendToBack.
		/// </summary>
		private static Dictionary<DesignerAction, CommandID> GetActionMap()
		{
			if (_actionsMap != null)
				return _actionsMap;

            // The table mixes the framework's StandardCommands for editing, alignment, sizing,
            // spacing, z-order and undo with ARMenuCommands for report-specific commands such as
            // borders, text justification, fonts, zoom and mouse modes.
            _actionsMap = new Dictionary<DesignerAction, CommandID>
            {
                {DesignerAction.InsertGroupHF, ARMenuCommands.InsertGroupHF},
                {DesignerAction.InsertReportHF, ARMenuCommands.InsertReportHF},
                {DesignerAction.InsertPageHF, ARMenuCommands.InsertPageHF},
                {DesignerAction.EditPaste, StandardCommands.Paste},
                {DesignerAction.EditCut, StandardCommands.Cut},
                {DesignerAction.EditCopy, StandardCommands.Copy},
                {DesignerAction.EditDelete, StandardCommands.Delete},
                {DesignerAction.SelectAll, StandardCommands.SelectAll},
                {DesignerAction.FormatBorder, ARMenuCommands.FormatBorder},
                {DesignerAction.BordersNone, ARMenuCommands.NoBorder},
                {DesignerAction.BorderTop, ARMenuCommands.TopBorder},
                {DesignerAction.BorderBottom, ARMenuCommands.BottomBorder},
                {DesignerAction.BorderLeft, ARMenuCommands.LeftBorder},
                {DesignerAction.BorderRight, ARMenuCommands.RightBorder},
                {DesignerAction.BordersAll, ARMenuCommands.BordersAll},
                {DesignerAction.FormatLineColor, ARMenuCommands.BorderColor},
                {DesignerAction.EditOleObject, ARMenuCommands.EditOle},
                {DesignerAction.InsertRTFField, ARMenuCommands.InsertField},
                {DesignerAction.FormatTextAlignLeft, ARMenuCommands.LeftJustify},
                {DesignerAction.FormatTextAlignRight, ARMenuCommands.RightJustify},
                {DesignerAction.FormatTextAlignCenter, ARMenuCommands.CenterJustify},
                {DesignerAction.FormatTextAlignJustify, ARMenuCommands.FullJustify},
                {DesignerAction.FormatTextAlignTop, ARMenuCommands.TopJustify},
                {DesignerAction.FormatTextAlignBottom, ARMenuCommands.BottomJustify},
                {DesignerAction.FormatTextAlignMiddle, ARMenuCommands.MiddleJustify},
                {DesignerAction.ToggleSnapToGrid, ARMenuCommands.ToggleSnapToGrid},
                {DesignerAction.ToggleSnapToLines, ARMenuCommands.ToggleSnapToLines},
                {DesignerAction.ToggleViewGrid, ARMenuCommands.ToggleViewGrid},
                {DesignerAction.GridMode, ARMenuCommands.GridMode},
                {DesignerAction.ToggleDimensionLines, ARMenuCommands.ToggleDimensionLines},
                {DesignerAction.FormatBringToFront, StandardCommands.BringToFront},
                {DesignerAction.FormatSendToBack, StandardCommands.SendToBack},
                {DesignerAction.FormatOrderBringToFront, StandardCommands.BringToFront},
                {DesignerAction.FormatOrderSendToBack, StandardCommands.SendToBack},
                {DesignerAction.ReorderGroups, ARMenuCommands.ReorderGroups},
                {DesignerAction.EditUndo, StandardCommands.Undo},
                {DesignerAction.EditRedo, StandardCommands.Redo},
                {DesignerAction.FormatRTFBullets, ARMenuCommands.Bullets},
                {DesignerAction.FormatRTFIndent, ARMenuCommands.Indent},
                {DesignerAction.FormatRTFOutdent, ARMenuCommands.Outdent},
                {DesignerAction.FormatAlignLeft, StandardCommands.AlignLeft},
                {DesignerAction.FormatAlignRight, StandardCommands.AlignRight},
                {DesignerAction.FormatAlignTop, StandardCommands.AlignTop},
                {DesignerAction.FormatAlignBottom, StandardCommands.AlignBottom},
                {DesignerAction.FormatAlignCenter, StandardCommands.AlignVerticalCenters},
                {DesignerAction.FormatAlignMiddle, StandardCommands.AlignHorizontalCenters},
                {DesignerAction.FormatSizeBoth, StandardCommands.SizeToControl},
                {DesignerAction.FormatSizeSameHeight, StandardCommands.SizeToControlHeight},
                {DesignerAction.FormatSizeSameWidth, StandardCommands.SizeToControlWidth},
                {DesignerAction.FormatSpaceDecreaseHorizontal, StandardCommands.HorizSpaceDecrease},
                {DesignerAction.FormatSpaceDecreaseVertical, StandardCommands.VertSpaceDecrease},
                {DesignerAction.FormatSpaceIncreaseHorizontal, StandardCommands.HorizSpaceIncrease},
                {DesignerAction.FormatSpaceIncreaseVertical, StandardCommands.VertSpaceIncrease},
                {DesignerAction.FormatSpaceRemoveHorizontal, StandardCommands.HorizSpaceConcatenate},
                {DesignerAction.FormatSpaceRemoveVertical, StandardCommands.VertSpaceConcatenate},
                {DesignerAction.FormatSpaceEquallyHorizontal, StandardCommands.HorizSpaceMakeEqual},
                {DesignerAction.FormatSpaceEquallyVertical, StandardCommands.VertSpaceMakeEqual},
                {DesignerAction.FormatCenterHorizontally, StandardCommands.CenterHorizontally},
                {DesignerAction.FormatCenterVertically, StandardCommands.CenterVertically},
                {DesignerAction.FormatAlignToGrid, StandardCommands.AlignToGrid},
                {DesignerAction.FormatSizeToGrid, StandardCommands.SizeToGrid},
                {DesignerAction.FormatFontBold, ARMenuCommands.Bold},
                {DesignerAction.FormatFontItalic, ARMenuCommands.Italic},
                {DesignerAction.FormatFontUnderline, ARMenuCommands.Underline},
                {DesignerAction.DataSourceSetup, ARMenuCommands.ReportEditDataSource},
                {DesignerAction.FileOpen, ARMenuCommands.ReportLoadLayout},
                {DesignerAction.FileSave, ARMenuCommands.ReportSaveLayout},
                {DesignerAction.ReportSettings, ARMenuCommands.ReportEditSettings},
                {DesignerAction.FormatLockControls, StandardCommands.LockControls},
                {DesignerAction.FormatForeColor, ARMenuCommands.ForeColor},
                {DesignerAction.FormatBackColor, ARMenuCommands.BackColor},
                {DesignerAction.FormatFontSize, ARMenuCommands.FontSize},
                {DesignerAction.FormatFontName, ARMenuCommands.FontName},
                {DesignerAction.FormatStyle, ARMenuCommands.ClassName},
                {DesignerAction.ZoomIn, ARMenuCommands.ZoomIn},
                {DesignerAction.ZoomOut, ARMenuCommands.ZoomOut},
				{DesignerAction.ZoomActual, ARMenuCommands.ZoomActual},
                {DesignerAction.ZoomValue, ARMenuCommands.ZoomValue},
                {DesignerAction.MouseModeSelect, ARMenuCommands.MouseModeSelect},
                {DesignerAction.MouseModePan, ARMenuCommands.MouseModePan},
                {DesignerAction.MouseModeMarqueeZoom, ARMenuCommands.MouseModeMarqueeZoom},
                {DesignerAction.ForeColorDlg, ARMenuCommands.ForeColorDlg},
                {DesignerAction.BackColorDlg, ARMenuCommands.BackColorDlg}
            };

            return _actionsMap;
		}
	}
}
