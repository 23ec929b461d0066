/*
 * Provides the toolbar above the script view: back, preview, copy, cut, paste, undo and redo
 * buttons, plus object and event pickers. It is bound to a designer and to at most one editor at a
 * time: a ScriptEditor for section reports, otherwise a CodeEditor. Each command goes to whichever
 * editor reference is non-null. Button enablement is recomputed by CopyCutPasteBtnsEnabling and
 * EnableUndoRedoButtons. These run from UpdateStrip, after clicks, and from the editor event
 * handlers. For section reports, choosing an object fills the event list, and choosing an event
 * asks the ScriptEditor to navigate there.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Editor;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;


namespace GrapeCity.ActiveReports.Design.Controls
{
	internal partial class FlatScriptToolStrip : UserControl
	{
		/// <summary>
		/// Assigning a designer refreshes the strip immediately. UpdateStrip reads the designer's
		/// ReportType, so a designer must be set first.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal Designer ReportDesigner
		{
			get
			{
				return _reportDesigner;
			}
			set
			{
				_reportDesigner = value;
				UpdateStrip();
			}
		}

		/// <summary>
		/// Setting the editor does not refresh the buttons; callers follow up with UpdateStrip.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal ScriptEditor ScriptEditor
		{
			get
			{
				return _scriptEditor;
			}
			set
			{
				_scriptEditor = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal CodeEditor CodeEditor
		{
			get
			{
				return _codeEditor;
			}
			set
			{
				_codeEditor = value;
			}
		}

		/// <summary>
		/// The script editor uses the designer's undo manager counts, and the code editor uses its
		/// source's CanUndo and CanRedo. If neither editor is set, the buttons keep their previous
		/// state.
		/// </summary>
		private void EnableUndoRedoButtons()
		{
			if (_scriptEditor != null)
			{
				undoBtn.Enabled = _reportDesigner.UndoManager.UndoCount > 0;
				redoBtn.Enabled = _reportDesigner.UndoManager.RedoCount > 0;
			}
			if (_codeEditor != null)
			{
				redoBtn.Enabled = _codeEditor.SyntaxEditor.Source.CanRedo();
				undoBtn.Enabled = _codeEditor.SyntaxEditor.Source.CanUndo();
			}
		}
		public void UpdateStrip()
		{
			CopyCutPasteBtnsEnabling();

			// The object and event pickers, their labels and the separator are shown only for
			// section reports.
			var rtptSection = _reportDesigner.ReportType == DesignerReportType.Section;
			eventAdvCmb.Visible = rtptSection;
			eventLabel.Visible = rtptSection;
			objectAdvCmb.Visible = rtptSection;
			objectLabel.Visible = rtptSection;
			separator3.Visible = rtptSection;
			if (rtptSection)
			{
				// The pickers are rebuilt on every refresh, so the section list matches the
				// report's current sections.
				ResetComboboxes();
			}
			EnableUndoRedoButtons();
		}

		private void ResetComboboxes()
		{
			// Hides the script editor's own combo boxes, so object and event selection happens
			// only through this toolbar.
			if (ScriptEditor != null)
			{
				ScriptEditor.SetComboBoxesVisibility(false);
			}

			// Selection is cleared before the items, so no stale item stays selected.
			objectAdvCmb.SelectedIndex = -1;
			objectAdvCmb.SelectedItem = null;
			objectAdvCmb.Items.Clear();
			// The object list is the default objects followed by each section's name. For example,
			// a report with three sections lists the default objects and then three names.
			objectAdvCmb.Items.AddRange(ScriptEditor.DEFAULT_OBJECTS);
			var sectionReport = ReportDesigner.Report as SectionReport;
			if (sectionReport != null)
			{
				foreach (var section in sectionReport.Sections)
				{
					objectAdvCmb.Items.Add(section.Name);
				}
			}
			objectAdvCmb.UpdateHeight();

			// The event list stays empty until an object is chosen.
			eventAdvCmb.SelectedIndex = -1;
			eventAdvCmb.SelectedItem = null;
			eventAdvCmb.Items.Clear();
			eventAdvCmb.UpdateHeight();
		}

		private void InitTooltips()
		{
			toolTip.SetToolTip(backBtn, CommonResources.BackString);
			toolTip.SetToolTip(copyBtn, CommonResources.Copy);
			toolTip.SetToolTip(cutBtn, CommonResources.Cut);
			toolTip.SetToolTip(pasteBtn, CommonResources.Paste);
			toolTip.SetToolTip(previewBtn, CommonResources.PreviewTooltip);
			toolTip.SetToolTip(undoBtn, CommonResources.Undo);
			toolTip.SetToolTip(redoBtn, CommonResources.Redo);
			// The tooltip goes on the first Button inside each picker; First throws if the picker
			// contains no Button.
			toolTip.SetToolTip(objectAdvCmb.Controls.OfType<Button>().First(), CommonResources.ObjectName);
			toolTip.SetToolTip(eventAdvCmb.Controls.OfType<Button>().First(), CommonResources.EventName);
		}

		public FlatScriptToolStrip()
		{
			InitializeComponent();
			// Every button and picture image is rescaled once, at construction, to the current
			// DPI.
			backBtn.Image = (Image)DpiScaler.ScaleToCurrentDpi(backBtn.Image, backBtn.Image.Size);
			previewBtn.Image = (Image)DpiScaler.ScaleToCurrentDpi(previewBtn.Image, previewBtn.Image.Size);
			undoBtn.Image = (Image)DpiScaler.ScaleToCurrentDpi(undoBtn.Image, undoBtn.Image.Size);
			redoBtn.Image = (Image)DpiScaler.ScaleToCurrentDpi(redoBtn.Image, redoBtn.Image.Size);
			copyBtn.Image = (Image)DpiScaler.ScaleToCurrentDpi(copyBtn.Image, copyBtn.Image.Size);
			cutBtn.Image = (Image)DpiScaler.ScaleToCurrentDpi(cutBtn.Image, cutBtn.Image.Size);
			pasteBtn.Image = (Image)DpiScaler.ScaleToCurrentDpi(pasteBtn.Image, pasteBtn.Image.Size);
			pictureBox1.Image = (Image)DpiScaler.ScaleToCurrentDpi(pictureBox1.Image, pictureBox1.Image.Size);
			pictureBox2.Image = (Image)DpiScaler.ScaleToCurrentDpi(pictureBox2.Image, pictureBox2.Image.Size);
			pictureBox3.Image = (Image)DpiScaler.ScaleToCurrentDpi(pictureBox3.Image, pictureBox3.Image.Size);
			separator3.Image = (Image)DpiScaler.ScaleToCurrentDpi(separator3.Image, separator3.Image.Size);
			objectLabel.Size = DpiScaler.ScaleToCurrentDpi(objectLabel.Size);
			eventLabel.Size = DpiScaler.ScaleToCurrentDpi(eventLabel.Size);
			// Using the normal back color for the selected item keeps the chosen entry from being
			// highlighted.
			objectAdvCmb.SelectedItemBackColor = objectAdvCmb.BackColor;
			eventAdvCmb.SelectedItemBackColor = eventAdvCmb.BackColor;
			eventAdvCmb.SelectedItemChanged += (a, b) =>
			{
				// Navigation uses both current selections; either cast value may be null if
				// nothing is selected.
				if (ScriptEditor != null)
					ScriptEditor.Navigate((string)objectAdvCmb.SelectedItem, (string)eventAdvCmb.SelectedItem);
			};
			objectAdvCmb.SelectedItemChanged += ObjectComboBox_SelectedIndexChanged;
			InitTooltips();
		}

		private void ObjectComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			var objectName = (string)objectAdvCmb.SelectedItem;
			if (objectName != null)
			{
				eventAdvCmb.SelectedIndex = -1;
				eventAdvCmb.SelectedItem = null;
				eventAdvCmb.Items.Clear();
				// Only the first default object gets REPORT_EVENTS; every other name, including
				// each section, gets SECTION_EVENTS.
				if (ScriptEditor.DEFAULT_OBJECTS[0].Equals(objectName))
				{
					eventAdvCmb.Items.AddRange(ScriptEditor.REPORT_EVENTS);
				}
				else
				{
					eventAdvCmb.Items.AddRange(ScriptEditor.SECTION_EVENTS);
				}
			}
			// The height is refreshed even when no object is selected and the event list was left
			// unchanged.
			eventAdvCmb.UpdateHeight();
		}
		private void backBtn_Click(object sender, EventArgs e)
		{
			BackAction?.Invoke();
		}

		private void previewBtn_Click(object sender, EventArgs e)
		{
			PreviewAction?.Invoke();
		}

		private void copyBtn_Click(object sender, EventArgs e)
		{
			// The copy goes to whichever editor is attached, and the button states are then
			// recomputed.
			if (_scriptEditor != null)
			{
				_scriptEditor.CopySelected();
			}
			if (_codeEditor != null)
			{
				_codeEditor.SyntaxEditor.Selection.Copy();
			}
			CopyCutPasteBtnsEnabling();
		}

		private void cutBtn_Click(object sender, EventArgs e)
		{
			if (_scriptEditor != null)
			{
				_scriptEditor.CutSelected();
			}
			if (_codeEditor != null)
			{
				_codeEditor.SyntaxEditor.Selection.Cut();
			}
			CopyCutPasteBtnsEnabling();
		}

		private void pasteBtn_Click(object sender, EventArgs e)
		{
			// Paste does not recompute the button states afterwards, unlike copy and cut.
			if (_codeEditor != null)
			{
				_codeEditor.SyntaxEditor.Selection.Paste();
			}
			if (_scriptEditor != null)
			{
				_scriptEditor.Paste();
			}
		}

		private void CopyCutPasteBtnsEnabling()
		{
			// Section reports take paste, copy and cut states from the script editor; other
			// reports take them from the code editor's selection.
			bool rtptSection = _reportDesigner.ReportType == DesignerReportType.Section;
			pasteBtn.Enabled = rtptSection ? _scriptEditor != null && _scriptEditor.CanPaste() : _codeEditor != null && _codeEditor.SyntaxEditor.Selection.CanPaste();

			var copyEnabled = false;
			var cutEnabled = false;

			if (_codeEditor != null)
			{
				var selectedText = _codeEditor.SyntaxEditor.Selection.SelectedText;
				// For example, with a code editor and an empty selection, enableCopyCut is false,
				// so copy and cut stay disabled even if CanCopy returns true.
				var enableCopyCut = selectedText != null && selectedText != string.Empty;

				copyEnabled = enableCopyCut && _codeEditor.SyntaxEditor.Selection.CanCopy();
				cutEnabled = enableCopyCut && _codeEditor.SyntaxEditor.Selection.CanCut();
			}

			copyBtn.Enabled = rtptSection ? _scriptEditor != null && _scriptEditor.CanCopy() : !(_codeEditor == null) && copyEnabled;
			cutBtn.Enabled = rtptSection ? _scriptEditor != null && _scriptEditor.CanCut(): !(_codeEditor == null) && cutEnabled;
		}

		private void undoButton_Click(object sender, EventArgs e)
		{
			Undo();
		}

		private void redoButton_Click(object sender, EventArgs e)
		{
			Redo();
		}

		public void Redo()
		{
			// A designer redo runs only when the undo manager has something to redo, and the
			// buttons are refreshed afterwards.
			if (_scriptEditor != null && _reportDesigner.UndoManager.RedoCount > 0)
			{
				ReportDesigner.ExecuteAction(DesignerAction.EditRedo);
				EnableUndoRedoButtons();
			}
			if (_codeEditor != null)
			{
				_codeEditor.SyntaxEditor.Source.Redo();
			}
		}

		public void Undo()
		{
			// A designer undo runs without checking UndoCount, and the buttons are refreshed
			// afterwards.
			if (_scriptEditor != null)
			{
				ReportDesigner.ExecuteAction(DesignerAction.EditUndo);
				EnableUndoRedoButtons();
			}
			// The code editor's source is cast to SyntaxEditorUndoRedoSource for undo; the cast
			// throws if the source is another type.
			if (_codeEditor != null)
			{
				((SyntaxEditorUndoRedoSource)_codeEditor.SyntaxEditor.Source).Undo();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// A caret move can change what may be copied, cut or pasted, so those three buttons are
		/// re-evaluated.
		/// </summary>
		private void codeEditor_OnCurrentPositionChanged(object sender, EventArgs e)
		{
			CopyCutPasteBtnsEnabling();
		}

		/// <summary>
		/// A selected text change re-evaluates only the undo and redo buttons.
		/// </summary>
		private void codeEditor_OnSelectedTextChanged(object sender, EventArgs e)
		{
			EnableUndoRedoButtons();
		}

		private void selection_OnChange(object sender, EventArgs e)
		{
			CopyCutPasteBtnsEnabling();
		}

		/// <summary>
		/// A change in the source's command state re-evaluates undo and redo.
		/// </summary>
		private void source_CommandChanged(object sender, EventArgs e)
		{
			EnableUndoRedoButtons();
		}
	}
}
