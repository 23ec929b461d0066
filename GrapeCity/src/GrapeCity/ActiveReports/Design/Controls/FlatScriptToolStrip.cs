/*
 * A WinForms bar for the script editing view. The back and preview buttons call actions supplied
 * by the caller. The clipboard and undo/redo buttons work on whichever editor is attached,
 * ScriptEditor or CodeEditor, and on both if both are set. For section reports, two combo boxes
 * let the user pick an object and then one of its events, and the script editor navigates there.
 * Setting ReportDesigner refreshes the whole strip through UpdateStrip. Attaching an editor hooks
 * its selection and text events so the buttons' enabled states follow edits. The enabling code
 * reads _reportDesigner without a null check, so the designer has to be assigned before any of
 * these events fire.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Editor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal partial class FlatScriptToolStrip : UserControl
	{
		/// <summary>
		/// Called by the back button; when null, the click does nothing.
		/// </summary>
		internal Action BackAction;
		internal Action PreviewAction;
		private Designer _reportDesigner;
		private ScriptEditor _scriptEditor;
		private CodeEditor _codeEditor;

		/// <summary>
		/// Assigning runs UpdateStrip, which reads ReportType, so the value assigned is expected to
		/// be non-null.
		/// </summary>
		internal Designer ReportDesigner
		{
			get => _reportDesigner;
			set
			{
				_reportDesigner = value;
				UpdateStrip();
			}
		}

		internal ScriptEditor ScriptEditor
		{
			get => _scriptEditor;
			set
			{
				_scriptEditor = value;
				if (_scriptEditor != null)
				{
					// Selection changes re-evaluate copy/cut/paste, and text changes re-evaluate
					// undo/redo.
					_scriptEditor.EditControl.SelectionChanged += (a, b) => { CopyCutPasteBtnsEnabling(); };
					_scriptEditor.EditControl.TextChanged += (a, b) => { EnableUndoRedoButtons(); };
				}
			}
		}

		internal CodeEditor CodeEditor
		{
			get => _codeEditor;
			set
			{
				_codeEditor = value;
				if (_codeEditor != null)
				{
					_codeEditor.SyntaxEditor.Selection.SelectionChanged += (a, b) => { CopyCutPasteBtnsEnabling(); };
					_codeEditor.SyntaxEditor.TextChanged += (a, b) => { EnableUndoRedoButtons(); };
				}
			}
		}

		/// <summary>
		/// For the script editor, the state comes from the designer's undo manager, not from the
		/// editor. If both editors are attached, the code editor's values are written last and win.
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

		/// <summary>
		/// Refreshes the clipboard buttons first, then shows the object/event pickers, labels and
		/// separator3 only for section reports, then refreshes undo/redo.
		/// </summary>
		public void UpdateStrip()
		{
			CopyCutPasteBtnsEnabling();
			var isSectionReport = _reportDesigner.ReportType == DesignerReportType.Section;
			eventAdvCmb.Visible = isSectionReport;
			eventLabel.Visible = isSectionReport;
			objectAdvCmb.Visible = isSectionReport;
			objectLabel.Visible = isSectionReport;
			separator3.Visible = isSectionReport;
			if (isSectionReport)
			{
				ResetComboboxes();
			}
			EnableUndoRedoButtons();
		}

		/// <summary>
		/// Clears both selections before the lists are emptied. It refills the object list with the
		/// default objects followed by each section's name, so a section report with 2 sections
		/// gets DEFAULT_OBJECTS.Length + 2 items. The event list is left empty until an object is
		/// chosen.
		/// </summary>
		private void ResetComboboxes()
		{
			if (ScriptEditor != null)
			{
				ScriptEditor.SetComboBoxesVisibility(false);
			}
			objectAdvCmb.SelectedIndex = -1;
			objectAdvCmb.SelectedItem = null;
			objectAdvCmb.Items.Clear();
			objectAdvCmb.Items.AddRange(ScriptEditor.DEFAULT_OBJECTS);
			var report = ReportDesigner.Report as SectionReport;
			if (report != null)
			{
				foreach (Section section in report.Sections)
				{
					objectAdvCmb.Items.Add(section.Name);
				}
			}
			objectAdvCmb.UpdateHeight();
			eventAdvCmb.SelectedIndex = -1;
			eventAdvCmb.SelectedItem = null;
			eventAdvCmb.Items.Clear();
			eventAdvCmb.UpdateHeight();
		}

		private void InitTooltips()
		{
			toolTip.SetToolTip(backBtn, Resources.CommonResources.BackString);
			toolTip.SetToolTip(copyBtn, Resources.CommonResources.Copy);
			toolTip.SetToolTip(cutBtn, GrapeCity.ActiveReports.Advanced.Win.Resources.AdvancedResources.Cut);
			toolTip.SetToolTip(pasteBtn, Resources.CommonResources.Paste);
			toolTip.SetToolTip(previewBtn, Resources.CommonResources.PreviewTooltip);
			toolTip.SetToolTip(undoBtn, Resources.CommonResources.Undo);
			toolTip.SetToolTip(redoBtn, Resources.CommonResources.Redo);
			// Puts the tooltip on the first Button inside each combo; First() throws if the combo
			// has no Button child.
			toolTip.SetToolTip(objectAdvCmb.Controls.OfType<Button>().First(), Resources.CommonResources.ObjectName);
			toolTip.SetToolTip(eventAdvCmb.Controls.OfType<Button>().First(), Resources.CommonResources.EventName);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FlatScriptToolStrip"/> class.
		/// </summary>
		public FlatScriptToolStrip()
		{
			InitializeComponent();

			// Images have to be scaled manually.
			backBtn.Image = DpiScaler.ScaleToCurrentDpi(backBtn.Image, backBtn.Image.Size);
			previewBtn.Image = DpiScaler.ScaleToCurrentDpi(previewBtn.Image, previewBtn.Image.Size);
			undoBtn.Image = DpiScaler.ScaleToCurrentDpi(undoBtn.Image, undoBtn.Image.Size);
			redoBtn.Image = DpiScaler.ScaleToCurrentDpi(redoBtn.Image, redoBtn.Image.Size);
			copyBtn.Image = DpiScaler.ScaleToCurrentDpi(copyBtn.Image, copyBtn.Image.Size);
			cutBtn.Image = DpiScaler.ScaleToCurrentDpi(cutBtn.Image, cutBtn.Image.Size);
			pasteBtn.Image = DpiScaler.ScaleToCurrentDpi(pasteBtn.Image, pasteBtn.Image.Size);
			pictureBox1.Image = DpiScaler.ScaleToCurrentDpi(pictureBox1.Image, pictureBox1.Image.Size);
			pictureBox2.Image = DpiScaler.ScaleToCurrentDpi(pictureBox2.Image, pictureBox2.Image.Size);
			pictureBox3.Image = DpiScaler.ScaleToCurrentDpi(pictureBox3.Image, pictureBox3.Image.Size);
			separator3.Image = DpiScaler.ScaleToCurrentDpi(separator3.Image, separator3.Image.Size);
			objectLabel.Size = DpiScaler.ScaleToCurrentDpi(objectLabel.Size);
			eventLabel.Size = DpiScaler.ScaleToCurrentDpi(eventLabel.Size);

			// Making the selected-item color equal the normal back color means a selected entry is
			// not highlighted in the list.
			objectAdvCmb.SelectedItemBackColor = objectAdvCmb.BackColor;
			eventAdvCmb.SelectedItemBackColor = eventAdvCmb.BackColor;
			// Picking an event navigates the script editor to the current object name and event
			// name, cast to strings.
			eventAdvCmb.SelectedItemChanged += (a, b) =>
			{
				if (ScriptEditor != null)
				{
					ScriptEditor.Navigate((string)objectAdvCmb.SelectedItem, (string)eventAdvCmb.SelectedItem);
				}
			};
			objectAdvCmb.SelectedItemChanged += ObjectComboBox_SelectedIndexChanged;
			InitTooltips();
		}

		/// <summary>
		/// Rebuilds the event list whenever the object changes. The first default object gets
		/// REPORT_EVENTS. Any other entry, whether another default object or a section name, gets
		/// SECTION_EVENTS. A null selection, such as after ResetComboboxes, leaves the event list
		/// as it is.
		/// </summary>
		private void ObjectComboBox_SelectedIndexChanged(object a, EventArgs b)
		{
			var selectedItem = (string)objectAdvCmb.SelectedItem;
			if (selectedItem != null)
			{
				eventAdvCmb.SelectedIndex = -1;
				eventAdvCmb.SelectedItem = null;
				eventAdvCmb.Items.Clear();
				if (ScriptEditor.DEFAULT_OBJECTS[0].Equals(selectedItem))
				{
					eventAdvCmb.Items.AddRange(ScriptEditor.REPORT_EVENTS);
				}
				else
				{
					eventAdvCmb.Items.AddRange(ScriptEditor.SECTION_EVENTS);
				}
			}
			eventAdvCmb.UpdateHeight();
		}

		private void backBtn_Click(object a, EventArgs b)
		{
			BackAction?.Invoke();
		}

		private void previewBtn_Click(object a, EventArgs b)
		{
			PreviewAction?.Invoke();
		}

		/// <summary>
		/// Copies from every attached editor, then re-evaluates the buttons, since clipboard
		/// content now affects whether paste is enabled.
		/// </summary>
		private void copyBtn_Click(object a, EventArgs b)
		{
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

		private void cutBtn_Click(object a, EventArgs b)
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

		private void pasteBtn_Click(object a, EventArgs b)
		{
			if (_codeEditor != null)
			{
				_codeEditor.SyntaxEditor.Selection.Paste();
			}
			if (_scriptEditor != null)
			{
				_scriptEditor.Paste();
			}
		}

		/// <summary>
		/// A section report asks the script editor, and any other report type asks the code editor.
		/// For the code editor, copy and cut also need non-empty selected text. For example, a
		/// non-section report with an empty selection gets copy and cut disabled even if CanCopy()
		/// returns true.
		/// </summary>
		private void CopyCutPasteBtnsEnabling()
		{
			var isSectionReport = (_reportDesigner.ReportType == DesignerReportType.Section);
			pasteBtn.Enabled = isSectionReport ? _scriptEditor != null && _scriptEditor.CanPaste() : _codeEditor != null && _codeEditor.SyntaxEditor.Selection.CanPaste();
			bool copyEnabled = false;
			bool cutEnabled = false;
			if (_codeEditor != null)
			{
				var selectedText = _codeEditor.SyntaxEditor.Selection.SelectedText;
				// Null and "" both count as no selection.
				var hasSelectedText = selectedText != null && selectedText != string.Empty;
				copyEnabled = hasSelectedText && _codeEditor.SyntaxEditor.Selection.CanCopy();
				cutEnabled = hasSelectedText && _codeEditor.SyntaxEditor.Selection.CanCut();
			}
			copyBtn.Enabled = isSectionReport ? _scriptEditor != null && _scriptEditor.CanCopy() : _codeEditor != null && copyEnabled;
			cutBtn.Enabled = isSectionReport ? _scriptEditor != null && _scriptEditor.CanCut() : _codeEditor != null && cutEnabled;
		}

		private void undoButton_Click(object a, EventArgs b)
		{
			Undo();
		}

		private void redoButton_Click(object a, EventArgs b)
		{
			Redo();
		}

		/// <summary>
		/// On the script editor path, EditRedo runs only when RedoCount &gt; 0, and the buttons are
		/// then refreshed. The code editor path calls its own Redo with no count check.
		/// </summary>
		public void Redo()
		{
			if (_scriptEditor != null)
			{
				if (_reportDesigner.UndoManager.RedoCount > 0)
				{
					_reportDesigner.ExecuteAction(DesignerAction.EditRedo);
					EnableUndoRedoButtons();
				}
			}
			if (_codeEditor != null)
			{
				_codeEditor.SyntaxEditor.Source.Redo();
			}
		}

		/// <summary>
		/// On the script editor path, EditUndo runs without checking UndoCount, then the buttons
		/// are refreshed.
		/// </summary>
		public void Undo()
		{
			if (_scriptEditor != null)
			{
				_reportDesigner.ExecuteAction(DesignerAction.EditUndo);
				EnableUndoRedoButtons();
			}
			if (_codeEditor != null)
			{
				_codeEditor.SyntaxEditor.Source.Undo();
			}
		}
	}
}
