/*
 * Provides a toolbar for editing report script. Back and Preview invoke delegates supplied by the
 * host. Copy, cut, paste, undo and redo are forwarded to whichever editor is attached, the script
 * editor, the code editor or both. For Section reports, object and event drop-downs drive
 * navigation in the script editor. Setting ReportDesigner runs UpdateStrip, and attaching an
 * editor subscribes to its selection and text changes, so button states follow the editor.
 * ReportDesigner must be set before UpdateStrip runs or editor events fire, because
 * CopyCutPasteBtnsEnabling reads it without a null check.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Advanced.Win.Internal;
using GrapeCity.ActiveReports.Advanced.Win.Resources;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.Editor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
using GrapeCity.ActiveReports.Design.Win.Controls;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
    using Label = System.Windows.Forms.Label;
	internal class FlatScriptToolStripControl : UserControl
	{
		private Designer _reportDesigner;
		private IScriptEditor _scriptEditor;
		private ICodeEditor _codeEditor;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal Designer ReportDesigner
		{
			get => _reportDesigner;

			set
			{
				_reportDesigner = value;
				UpdateStrip();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal IScriptEditor ScriptEditor
		{
			get => _scriptEditor;

			set
			{
				_scriptEditor = value;
				// Both lambdas capture this control, so each editor event re-evaluates button
				// state from the fields as they are at that moment.
				_scriptEditor?.SubscribeToSelectionChanged((sender, e) => CopyCutPasteBtnsEnabling());
				_scriptEditor?.SubscribeToTextChanged((sender, e) => EnableUndoRedoButtons());
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal ICodeEditor CodeEditor
		{
			get => _codeEditor;

			set
			{
				_codeEditor = value;
				_codeEditor?.SubscribeToSelectionChanged((sender, e) => CopyCutPasteBtnsEnabling());
				_codeEditor?.SubscribeToTextChanged((sender, e) => EnableUndoRedoButtons());
			}
		}

		/// <summary>
		/// The script editor path reads the designer's UndoManager counts, while the code editor
		/// path asks the editor itself. If both editors are attached, the code editor's answers are
		/// assigned last and win.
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
				redoBtn.Enabled = _codeEditor.CanRedo();
				undoBtn.Enabled = _codeEditor.CanUndo();
			}
		}

		/// <summary>
		/// Steps run in this order: clipboard buttons first, then showing or hiding the
		/// section-only object/event controls, a combo reset for Section reports, and finally
		/// undo/redo state.
		/// </summary>
		public void UpdateStrip()
		{
			CopyCutPasteBtnsEnabling();
			var IsScriptDesign = _reportDesigner.ReportType == DesignerReportType.Section;
			eventAdvCmb.Visible = IsScriptDesign;
			eventLabel.Visible = IsScriptDesign;
			objectAdvCmb.Visible = IsScriptDesign;
			objectLabel.Visible = IsScriptDesign;
			separator3.Visible = IsScriptDesign;
			if (IsScriptDesign)
				ResetComboboxes();
			EnableUndoRedoButtons();
		}

		/// <summary>
		/// Clears the selection and items of both combos. The object list gets DEFAULT_OBJECTS only
		/// when a script editor is attached, followed by every section name. The event list stays
		/// empty until an object is picked.
		/// </summary>
		private void ResetComboboxes()
		{
			objectAdvCmb.SelectedIndex = -1;
			objectAdvCmb.SelectedItem = null;
			objectAdvCmb.Items.Clear();
			if (ScriptEditor != null)
			{
				ScriptEditor.SetComboBoxesVisibility(false);
				objectAdvCmb.Items.AddRange(IScriptEditor.DEFAULT_OBJECTS);
			}
			if (ReportDesigner.Report is SectionReport sectionReport)
			{
				foreach (var section in sectionReport.Sections)
					objectAdvCmb.Items.Add(section.Name);
			}
			objectAdvCmb.UpdateHeight();
			eventAdvCmb.SelectedIndex = -1;
			eventAdvCmb.SelectedItem = null;
			eventAdvCmb.Items.Clear();
			eventAdvCmb.UpdateHeight();
		}

		private void InitTooltips()
		{
			toolTip.SetToolTip(backBtn, AdvancedResources.BackString);
			toolTip.SetToolTip(copyBtn, AdvancedResources.Copy);
			toolTip.SetToolTip(cutBtn, AdvancedResources.Cut);
			toolTip.SetToolTip(pasteBtn, AdvancedResources.Paste);
			toolTip.SetToolTip(previewBtn, AdvancedResources.Preview);
			toolTip.SetToolTip(undoBtn, AdvancedResources.Undo);
			toolTip.SetToolTip(redoBtn, AdvancedResources.Redo);
			// The tooltip goes on the first Button inside each combo control; First throws if that
			// control holds no Button.
			toolTip.SetToolTip(objectAdvCmb.Controls.OfType<Button>().First(), AdvancedResources.ObjectName);
			toolTip.SetToolTip(eventAdvCmb.Controls.OfType<Button>().First(), AdvancedResources.EventName);
		}

		public FlatScriptToolStripControl()
		{
			InitializeComponent();

			// Images loaded by InitializeComponent are rescaled for the current DPI from their own
			// size, so this must follow InitializeComponent.
			backBtn.Image = backBtn.Image.ScaleToCurrentDpi(backBtn.Image.Size);
			previewBtn.Image = previewBtn.Image.ScaleToCurrentDpi(previewBtn.Image.Size);
			undoBtn.Image = undoBtn.Image.ScaleToCurrentDpi(undoBtn.Image.Size);
			redoBtn.Image = redoBtn.Image.ScaleToCurrentDpi(redoBtn.Image.Size);
			copyBtn.Image = copyBtn.Image.ScaleToCurrentDpi(copyBtn.Image.Size);
			cutBtn.Image = cutBtn.Image.ScaleToCurrentDpi(cutBtn.Image.Size);
			pasteBtn.Image = pasteBtn.Image.ScaleToCurrentDpi(pasteBtn.Image.Size);

			pictureBox1.Image = pictureBox1.Image.ScaleToCurrentDpi(pictureBox1.Image.Size);
			pictureBox2.Image = pictureBox2.Image.ScaleToCurrentDpi(pictureBox2.Image.Size);
			pictureBox3.Image = pictureBox3.Image.ScaleToCurrentDpi(pictureBox3.Image.Size);
			separator3.Image = separator3.Image.ScaleToCurrentDpi(separator3.Image.Size);

			objectLabel.Size = objectLabel.Size.ScaleToCurrentDpi();
			eventLabel.Size = eventLabel.Size.ScaleToCurrentDpi();

			objectAdvCmb.SelectedItemBackColor = objectAdvCmb.BackColor;
			eventAdvCmb.SelectedItemBackColor = eventAdvCmb.BackColor;

			// Selecting an event navigates the script editor to the current object/event pair.
			// Either value may be null after a reset.
			eventAdvCmb.SelectedItemChanged += (_, __) =>
			{
				if (ScriptEditor != null)
					ScriptEditor.Navigate((string)objectAdvCmb.SelectedItem, (string)eventAdvCmb.SelectedItem);
			};

			objectAdvCmb.SelectedItemChanged += ObjectComboBox_SelectedIndexChanged;

			InitTooltips();
		}

		/// <summary>
		/// A null selection, as after ResetComboboxes, leaves the event list alone but still
		/// recomputes its height.
		/// </summary>
		private void ObjectComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			var chosenObject = (string)objectAdvCmb.SelectedItem;
			if (chosenObject != null)
			{
				eventAdvCmb.SelectedIndex = -1;
				eventAdvCmb.SelectedItem = null;
				eventAdvCmb.Items.Clear();
				// Only the first DEFAULT_OBJECTS entry gets REPORT_EVENTS. Every other object,
				// including section names, gets SECTION_EVENTS.
				if (IScriptEditor.DEFAULT_OBJECTS[0].Equals(chosenObject))
					eventAdvCmb.Items.AddRange(IScriptEditor.REPORT_EVENTS);
				else
					eventAdvCmb.Items.AddRange(IScriptEditor.SECTION_EVENTS);
			}
			eventAdvCmb.UpdateHeight();
		}

		/// <summary>
		/// Set by the host; while null, the Back and Preview buttons do nothing.
		/// </summary>
		internal Action BackAction;
		internal Action PreviewAction;

		private void backBtn_Click(object sender, EventArgs e) => BackAction?.Invoke();

		private void previewBtn_Click(object sender, EventArgs e) => PreviewAction?.Invoke();

		private void copyBtn_Click(object sender, EventArgs e)
		{
			if (_scriptEditor != null)
				_scriptEditor.CopySelected();
			if (_codeEditor != null)
				_codeEditor.Copy();
			CopyCutPasteBtnsEnabling();
		}

		private void cutBtn_Click(object sender, EventArgs e)
		{
			if (_scriptEditor != null)
				_scriptEditor.CutSelected();
			if (_codeEditor != null)
				_codeEditor.Cut();
			CopyCutPasteBtnsEnabling();
		}

		private void pasteBtn_Click(object sender, EventArgs e)
		{
			if (_codeEditor != null)
				_codeEditor.Paste();
			if (_scriptEditor != null)
				_scriptEditor.Paste();
		}

		/// <summary>
		/// In Section mode all three buttons follow the script editor. Otherwise they follow the
		/// code editor, where copy and cut also need a non-empty selection. For example,
		/// SelectedText "" leaves both disabled even when CanCopy returns true.
		/// </summary>
		private void CopyCutPasteBtnsEnabling()
		{
			bool isRpxDesigner = _reportDesigner.ReportType == DesignerReportType.Section;
			pasteBtn.Enabled = isRpxDesigner
								   ? _scriptEditor != null && _scriptEditor.CanPaste()
								   : _codeEditor != null && _codeEditor.CanPaste();

			bool enableCopy = false, enableCut = false;
			if (_codeEditor != null)
			{
				string selectedText = _codeEditor.SelectedText;
				bool isSelected = selectedText != null && selectedText != string.Empty;
				enableCopy = isSelected && _codeEditor.CanCopy();
				enableCut = isSelected && _codeEditor.CanCut();
			}
			copyBtn.Enabled = isRpxDesigner ? _scriptEditor != null && _scriptEditor.CanCopy() : _codeEditor != null && enableCopy;
			cutBtn.Enabled = isRpxDesigner ? _scriptEditor != null && _scriptEditor.CanCut() : _codeEditor != null && enableCut;
		}

		private void undoButton_Click(object sender, EventArgs e) => Undo();

		private void redoButton_Click(object sender, EventArgs e) => Redo();

		/// <summary>
		/// The script path runs the designer's EditRedo action only when RedoCount is above zero,
		/// then refreshes the buttons. The code editor redoes on its own.
		/// </summary>
		public void Redo()
		{
			if (_scriptEditor != null && _reportDesigner.UndoManager.RedoCount > 0)
			{
				_reportDesigner.ExecuteAction(DesignerAction.EditRedo);
				EnableUndoRedoButtons();
			}

			if (_codeEditor != null)
				_codeEditor.Redo();
		}

		/// <summary>
		/// The script path runs EditUndo without checking UndoCount.
		/// </summary>
		public void Undo()
		{
			if (_scriptEditor != null)
			{
				_reportDesigner.ExecuteAction(DesignerAction.EditUndo);
				EnableUndoRedoButtons();
			}

			if (_codeEditor != null)
				_codeEditor.Undo();
		}

		/// <summary>
		/// components owns the ToolTip, so disposing it releases the tooltips as well.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the child controls and adds them to mainPanel. Layout comes from the resource
		/// manager, and button clicks are wired to the handlers above.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			var resources = new ComponentResourceManager(typeof(FlatScriptToolStripControl));
			toolTip = new ToolTip(components);
			mainPanel = new Design.Win.Controls.TooltipPanel(toolTip);
			pictureBox1 = new PictureBox();
			pictureBox2 = new PictureBox();
			separator3 = new PictureBox();
			objectLabel = new Label();
			eventLabel = new Label();
			redoBtn = new HoverButton();
			undoBtn = new HoverButton();
			eventAdvCmb = new AdvancedComboboxControl();
			objectAdvCmb = new AdvancedComboboxControl();
			pasteBtn = new HoverButton();
			cutBtn = new HoverButton();
			copyBtn = new HoverButton();
			previewBtn = new HoverButton();
			backBtn = new HoverButton();
			pictureBox3 = new PictureBox();
			((ISupportInitialize)pictureBox1).BeginInit();
			((ISupportInitialize)pictureBox2).BeginInit();
			((ISupportInitialize)separator3).BeginInit();
			((ISupportInitialize)pictureBox3).BeginInit();
			SuspendLayout();
			// mainPanel
			mainPanel.Controls.Add(eventAdvCmb);
			mainPanel.Controls.Add(eventLabel);
			mainPanel.Controls.Add(objectAdvCmb);
			mainPanel.Controls.Add(objectLabel);
			mainPanel.Controls.Add(separator3);
			mainPanel.Controls.Add(pasteBtn);
			mainPanel.Controls.Add(cutBtn);
			mainPanel.Controls.Add(copyBtn);
			mainPanel.Controls.Add(pictureBox3);
			mainPanel.Controls.Add(redoBtn);
			mainPanel.Controls.Add(undoBtn);
			mainPanel.Controls.Add(pictureBox2);
			mainPanel.Controls.Add(previewBtn);
			mainPanel.Controls.Add(pictureBox1);
			mainPanel.Controls.Add(backBtn);
			resources.ApplyResources(mainPanel, "mainPanel");
			mainPanel.Name = "mainPanel";
			// eventAdvCmb
			resources.ApplyResources(eventAdvCmb, "eventAdvCmb");
			eventAdvCmb.HoverItemBackColor = Color.FromArgb(216, 216, 216);
			eventAdvCmb.ListMaxHeight = 330;
			eventAdvCmb.ListWidth = 125;
			eventAdvCmb.Name = "eventAdvCmb";
			eventAdvCmb.SelectedIndex = -1;
			eventAdvCmb.SelectedItem = null;
			eventAdvCmb.SelectedItemBackColor = Color.FromArgb(175, 175, 175);
			// eventLabel
			eventLabel.BackColor = Color.FromArgb(241, 241, 241);
			resources.ApplyResources(eventLabel, "eventLabel");
			eventLabel.Name = "eventLabel";
			// objectAdvCmb
			resources.ApplyResources(objectAdvCmb, "objectAdvCmb");
			objectAdvCmb.HoverItemBackColor = Color.FromArgb(216, 216, 216);
			objectAdvCmb.ListMaxHeight = 330;
			objectAdvCmb.ListWidth = 125;
			objectAdvCmb.Name = "objectAdvCmb";
			objectAdvCmb.SelectedIndex = -1;
			objectAdvCmb.SelectedItem = null;
			objectAdvCmb.SelectedItemBackColor = Color.FromArgb(175, 175, 175);
			// objectLabel
			objectLabel.BackColor = Color.FromArgb(241, 241, 241);
			resources.ApplyResources(objectLabel, "objectLabel");
			objectLabel.Name = "objectLabel";
			// separator3
			resources.ApplyResources(separator3, "separator3");
			separator3.Name = "separator3";
			separator3.TabStop = false;
			// pasteBtn
			pasteBtn.Active = false;
			pasteBtn.ActiveColor = Color.Empty;
			pasteBtn.ActiveFontColor = Color.Empty;
			resources.ApplyResources(pasteBtn, "pasteBtn");
			pasteBtn.FlatAppearance.BorderSize = 0;
			pasteBtn.HoverColor = Color.FromArgb(216, 216, 216);
			pasteBtn.HoverFontColor = Color.Empty;
			pasteBtn.IsTextShown = false;
			pasteBtn.Name = "pasteBtn";
			pasteBtn.NonActiveColor = Color.Empty;
			pasteBtn.NonActiveFontColor = Color.Empty;
			pasteBtn.UseVisualStyleBackColor = true;
			pasteBtn.Click += pasteBtn_Click;
			// cutBtn
			cutBtn.Active = false;
			cutBtn.ActiveColor = Color.Empty;
			cutBtn.ActiveFontColor = Color.Empty;
			resources.ApplyResources(cutBtn, "cutBtn");
			cutBtn.FlatAppearance.BorderSize = 0;
			cutBtn.HoverColor = Color.FromArgb(216, 216, 216);
			cutBtn.HoverFontColor = Color.Empty;
			cutBtn.IsTextShown = false;
			cutBtn.Name = "cutBtn";
			cutBtn.NonActiveColor = Color.Empty;
			cutBtn.NonActiveFontColor = Color.Empty;
			cutBtn.UseVisualStyleBackColor = true;
			cutBtn.Click += cutBtn_Click;
			// copyBtn
			copyBtn.Active = false;
			copyBtn.ActiveColor = Color.Empty;
			copyBtn.ActiveFontColor = Color.Empty;
			resources.ApplyResources(copyBtn, "copyBtn");
			copyBtn.FlatAppearance.BorderSize = 0;
			copyBtn.HoverColor = Color.FromArgb(216, 216, 216);
			copyBtn.HoverFontColor = Color.Empty;
			copyBtn.IsTextShown = false;
			copyBtn.Name = "copyBtn";
			copyBtn.NonActiveColor = Color.Empty;
			copyBtn.NonActiveFontColor = Color.Empty;
			copyBtn.UseVisualStyleBackColor = true;
			copyBtn.Click += copyBtn_Click;
			// pictureBox3
			resources.ApplyResources(pictureBox3, "pictureBox3");
			pictureBox3.Name = "pictureBox3";
			pictureBox3.TabStop = false;
			// redoBtn
			redoBtn.Active = false;
			redoBtn.ActiveColor = Color.Empty;
			redoBtn.ActiveFontColor = Color.Empty;
			resources.ApplyResources(redoBtn, "redoBtn");
			redoBtn.FlatAppearance.BorderSize = 0;
			redoBtn.HoverColor = Color.FromArgb(216, 216, 216);
			redoBtn.HoverFontColor = Color.Empty;
			redoBtn.IsTextShown = false;
			redoBtn.Name = "redoBtn";
			redoBtn.NonActiveColor = Color.Empty;
			redoBtn.NonActiveFontColor = Color.Empty;
			redoBtn.UseVisualStyleBackColor = true;
			redoBtn.Click += redoButton_Click;
			// undoBtn
			undoBtn.Active = false;
			undoBtn.ActiveColor = Color.Empty;
			undoBtn.ActiveFontColor = Color.Empty;
			resources.ApplyResources(undoBtn, "undoBtn");
			undoBtn.FlatAppearance.BorderSize = 0;
			undoBtn.HoverColor = Color.FromArgb(216, 216, 216);
			undoBtn.HoverFontColor = Color.Empty;
			undoBtn.IsTextShown = false;
			undoBtn.Name = "undoBtn";
			undoBtn.NonActiveColor = Color.Empty;
			undoBtn.NonActiveFontColor = Color.Empty;
			undoBtn.UseVisualStyleBackColor = true;
			undoBtn.Click += undoButton_Click;
			// pictureBox2
			resources.ApplyResources(pictureBox2, "pictureBox2");
			pictureBox2.Name = "pictureBox2";
			pictureBox2.TabStop = false;
			// previewBtn
			previewBtn.Active = false;
			previewBtn.ActiveColor = Color.Empty;
			previewBtn.ActiveFontColor = Color.Empty;
			resources.ApplyResources(previewBtn, "previewBtn");
			previewBtn.FlatAppearance.BorderSize = 0;
			previewBtn.HoverColor = Color.FromArgb(216, 216, 216);
			previewBtn.HoverFontColor = Color.Empty;
			previewBtn.IsTextShown = false;
			previewBtn.Name = "previewBtn";
			previewBtn.NonActiveColor = Color.Empty;
			previewBtn.NonActiveFontColor = Color.Empty;
			previewBtn.UseVisualStyleBackColor = true;
			previewBtn.Click += previewBtn_Click;
			// pictureBox1
			resources.ApplyResources(pictureBox1, "pictureBox1");
			pictureBox1.Name = "pictureBox1";
			pictureBox1.TabStop = false;
			// backBtn
			backBtn.Active = false;
			backBtn.ActiveColor = Color.Empty;
			backBtn.ActiveFontColor = Color.Empty;
			resources.ApplyResources(backBtn, "backBtn");
			backBtn.FlatAppearance.BorderSize = 0;
			backBtn.HoverColor = Color.FromArgb(216, 216, 216);
			backBtn.HoverFontColor = Color.Empty;
			backBtn.IsTextShown = false;
			backBtn.Name = "backBtn";
			backBtn.NonActiveColor = Color.Empty;
			backBtn.NonActiveFontColor = Color.Empty;
			backBtn.UseVisualStyleBackColor = false;
			backBtn.Click += backBtn_Click;
			// FlatScriptToolStripControl
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			BackColor = Color.FromArgb(241, 241, 241);
			Controls.Add(mainPanel);
			Name = "FlatScriptToolStrip";
			mainPanel.ResumeLayout(false);
			mainPanel.PerformLayout();
			((ISupportInitialize)separator3).EndInit();
			((ISupportInitialize)pictureBox3).EndInit();
			((ISupportInitialize)pictureBox2).EndInit();
			((ISupportInitialize)pictureBox1).EndInit();
			ResumeLayout(false);
		}

		// Required designer variable.
		private System.ComponentModel.IContainer components = null;
		private Design.Win.Controls.TooltipPanel mainPanel;
		private HoverButton backBtn;
		private HoverButton copyBtn;
		private HoverButton cutBtn;
		private HoverButton pasteBtn;
		private HoverButton previewBtn;
		private PictureBox pictureBox1;
		private PictureBox pictureBox2;
		private ToolTip toolTip;
		private AdvancedComboboxControl objectAdvCmb;
		private AdvancedComboboxControl eventAdvCmb;
		private PictureBox separator3;
		private Label objectLabel;
		private Label eventLabel;
		private HoverButton undoBtn;
		private HoverButton redoBtn;
		private PictureBox pictureBox3;
	}
}
