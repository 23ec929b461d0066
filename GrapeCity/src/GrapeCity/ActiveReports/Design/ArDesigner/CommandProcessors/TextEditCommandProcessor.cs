/*
 * Routes shortcut and menu commands to the in-place text editor of a TextEditDesigner. The
 * constructor registers menu handlers for the supported commands and state handlers for the
 * clipboard, select-all, font-style and alignment commands. Every handler reads the designer's
 * Editor at the moment it runs. Mapped keys with no handler here, such as Tab or the zoom
 * shortcuts, make ProcessCmdKey return false.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors
{
	using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
	using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
	using GrapeCity.ActiveReports.Document.Drawing;
	using GrapeCity.ActiveReports.Document.Section;
	using GrapeCity.ActiveReports.SectionReportModel;
	using System;
	using System.ComponentModel.Design;
	using System.Windows.Forms;
	using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;
	using Label = GrapeCity.ActiveReports.SectionReportModel.Label;

	internal sealed class TextEditCommandProcessor: StandardCommandProcessor
	{
		/// <summary>
		/// Assigned before InitializeHandlersMap runs, because every registered handler closes over
		/// it.
		/// </summary>
		private readonly TextEditDesigner _designer;

		public TextEditCommandProcessor(TextEditDesigner designer)
		{
			if (designer == null)
				throw new ArgumentNullException("designer");
			_designer = designer;

			InitializeHandlersMap();
		}

		/// <summary>
		/// Receives the pressed key that ProcessCmdKey passes through; keys outside the listed
		/// cases do nothing.
		/// </summary>
		private void ArrowKeyDown(Keys key)
		{
			switch (key)
			{
				case Keys.Down:
				// Back|Space has the value of Keys.Down, so these cases are Down with Control,
				// Shift or both; the Up, Left and Right groups follow the same pattern.
				case Keys.Back | Keys.Space | Keys.Control:
				case Keys.Back | Keys.Space | Keys.Shift:
				case Keys.Back | Keys.Space | Keys.Shift | Keys.Control:
					_designer.Editor.KeyPressDown();
					break;
				case Keys.Up:
				case Keys.RButton | Keys.MButton | Keys.Space | Keys.Control:
				case Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift:
				case Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Control:
					_designer.Editor.KeyPressUp();
					break;
				case Keys.Left:
				case Keys.LButton | Keys.MButton | Keys.Space | Keys.Shift:
				case Keys.LButton | Keys.MButton | Keys.Space | Keys.Control:
				case Keys.LButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Control:
					_designer.Editor.KeyPressLeft();
					break;
				case Keys.Right:
				case Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space | Keys.Control:
				case Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift:
				case Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Control:
					_designer.Editor.KeyPressRight();
					break;
			}
		}

		private void InitializeHandlersMap()
		{
			AddMenuCommandHandler(ARMenuCommands.Bold, a => _designer.Editor.ToggleFontStyle(FontStyle.Bold));
			AddMenuCommandHandler(ARMenuCommands.Italic, a => _designer.Editor.ToggleFontStyle(FontStyle.Italic));
			AddMenuCommandHandler(ARMenuCommands.Underline, a => _designer.Editor.ToggleFontStyle(FontStyle.Underline));
			AddMenuCommandHandler(ARMenuCommands.LeftJustify, a => _designer.Editor.TextAlignment = TextAlignment.Left);
			AddMenuCommandHandler(ARMenuCommands.RightJustify, a => _designer.Editor.TextAlignment = TextAlignment.Right);
			AddMenuCommandHandler(ARMenuCommands.CenterJustify, a => _designer.Editor.TextAlignment = TextAlignment.Center);
			AddMenuCommandHandler(ARMenuCommands.FullJustify, a => _designer.Editor.TextAlignment = TextAlignment.Justify);
			AddMenuCommandHandler(StandardCommands.Delete, a => _designer.Editor.Delete());
			AddMenuCommandHandler(StandardCommands.Copy, a => _designer.Editor.Copy());
			AddMenuCommandHandler(StandardCommands.Paste, a => _designer.Editor.Paste());
			AddMenuCommandHandler(StandardCommands.Cut, a => _designer.Editor.Cut());
			AddMenuCommandHandler(StandardCommands.SelectAll, a => _designer.Editor.SelectAll());
			AddMenuCommandHandler(StandardCommands.Undo, a => _designer.Editor.Box.Undo());
			AddMenuCommandHandler(StandardCommands.Redo, a => _designer.Editor.Redo());
			// F2 and Alt+Enter end editing through CloseDesigner, while Escape on the next line
			// uses CloseImmediate.
			AddMenuCommandHandler(ARMenuCommands.ToggleEditMode, a => ((ISupportsActivation)_designer).CloseDesigner());
			AddMenuCommandHandler(ARMenuCommands.ParentSelection, a => ((ISupportsActivation)_designer).CloseImmediate());
			// The cast expects the key as the first argument, which ProcessCmdKey provides;
			// invoking the command with no arguments passes null, and unboxing null throws.
			AddMenuCommandHandler(ARMenuCommands.ArrowKey, a => ArrowKeyDown((Keys)a));

			// Delete, Cut and Copy are enabled only while the editor has a selection, and their
			// checked value is always false.
			AddStateHandler(StandardCommands.Delete, () => _designer.Editor.HasSelection, ConstantFunc(false));
			AddStateHandler(StandardCommands.Cut, () => _designer.Editor.HasSelection, ConstantFunc(false));
			AddStateHandler(StandardCommands.Copy, () => _designer.Editor.HasSelection, ConstantFunc(false));
			// Paste and SelectAll stay enabled whatever the clipboard or text holds.
			AddStateHandler(StandardCommands.Paste, ConstantFunc(true), ConstantFunc(false));
			AddStateHandler(StandardCommands.SelectAll, ConstantFunc(true), ConstantFunc(false));

			// Style commands are always enabled, and their checked value follows the editor's
			// current font, so Bold appears checked while Font.Bold is true.
			AddStateHandler(ARMenuCommands.Bold, ConstantFunc(true), () => _designer.Editor.Font.Bold);
			AddStateHandler(ARMenuCommands.Italic, ConstantFunc(true), () => _designer.Editor.Font.Italic);
			AddStateHandler(ARMenuCommands.Underline, ConstantFunc(true), () => _designer.Editor.Font.Underline);
			// Each alignment command is checked when it matches the editor's current alignment,
			// and is enabled only if IsAlignmentEnabled holds.
			AddStateHandler(ARMenuCommands.LeftJustify, IsAlignmentEnabled, () => _designer.Editor.TextAlignment == TextAlignment.Left);
			AddStateHandler(ARMenuCommands.RightJustify, IsAlignmentEnabled, () => _designer.Editor.TextAlignment == TextAlignment.Right);
			AddStateHandler(ARMenuCommands.CenterJustify, IsAlignmentEnabled, () => _designer.Editor.TextAlignment == TextAlignment.Center);
			AddStateHandler(ARMenuCommands.FullJustify, IsAlignmentEnabled, () => _designer.Editor.TextAlignment == TextAlignment.Justify);
		}

		private bool IsAlignmentEnabled()
		{
			// For any other edited control type, all four alignment commands are disabled.
			return _designer.Control is TextBox || _designer.Control is Label;
		}
	}
}
