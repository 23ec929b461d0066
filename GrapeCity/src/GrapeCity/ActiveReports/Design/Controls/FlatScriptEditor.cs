/*
 * Hosts an editor in a panel below a toolbar strip. The editor is either the script editor of the
 * root designer or, when that designer isn't a ReportDesigner and the panel is enabled, the code
 * editor supplied by CoreUIService. ReportDesignerUpdate makes this choice by resolving the
 * IDesignerHost from the current report's site, and both the ReportDesigner setter and EnablePanel
 * call it. The toolbar strip is kept pointed at whichever editor is hosted, and its reference to
 * the other editor is set to null. EnableScripting puts the designer into script editing before
 * showing the panel, and the strip's back action reverses this.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Editor;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

namespace GrapeCity.ActiveReports.Design.Controls
{
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	class FlatScriptEditor : UserControl
	{
		/// <summary>
		/// Invoked by EnablePanel with the new enabled state, after Visible has been set.
		/// </summary>
		public Action<bool> EnableChanged;

		private readonly Color GutterPenColor = Color.LightGray;

		public bool IsEnabledPanel => _isEnabledPanel;
		public FlatScriptEditor()
		{
			InitializeComponent();

			// Back hides the panel first and then returns the designer to layout editing, showing
			// a wait cursor during both steps.
			flatScriptToolStrip.BackAction += () =>
			{
				Cursor = System.Windows.Forms.Cursors.WaitCursor;
				EnableScripting(false);
				ReportDesigner.ExecuteAction(DesignerAction.EditDesigner);
				Cursor = System.Windows.Forms.Cursors.Default;
			};
		}

		public FlatDesigner ReportDesigner
		{
			get { return _reportDesigner; }
			// Null assignments are ignored, so the previous designer and the hosted editor stay in
			// place.
			set
			{
				if (value == null)
					return;
				_reportDesigner = value;
				flatScriptToolStrip.ReportDesigner = value;
				ReportDesignerUpdate();
			}
		}
		public void ReportDesignerUpdate()
		{
			_currentReport = (IComponent)ReportDesigner.Report;
			var site = _currentReport?.Site;
			if (site != null)
			{
				var desInterface = site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (desInterface != null)
				{
					var newDesigner = desInterface.GetDesigner(desInterface.RootComponent) as GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner;
					if (newDesigner != null)
					{
						// The same editor is already hosted, so the method returns without
						// clearing the panel, re-adding the editor or moving focus.
						if (_scriptEditor != null && _scriptEditor == newDesigner.MainView.ScriptEditor)
							return;

						scriptEditorPanel.Controls.Clear();
						_scriptEditor = newDesigner.MainView.ScriptEditor;
						scriptEditorPanel.Controls.Add(_scriptEditor);
						_scriptEditor.Dock = DockStyle.Fill;
						_scriptEditor.Visible = true;
						_scriptEditor.EditControl.BorderStyle = VelneNo.Common.EditBorderStyle.None;
						_scriptEditor.BorderStyle = BorderStyle.None;

						_scriptEditor.EditControl.Gutter.PenColor = GutterPenColor;

						_scriptEditor.Focus();

						flatScriptToolStrip.ScriptEditor = _scriptEditor;
						//PDEC-1619: This property needs to reset to null for proper ActiveReports Layout.
						flatScriptToolStrip.CodeEditor = null;

						_codeEditor = null;
					}
					else
					{
						// The root designer is not a ReportDesigner, so the script editor is
						// removed. A code editor is hosted only while the panel is enabled.
						scriptEditorPanel.Controls.Clear();
						_scriptEditor = null;
						if (!_isEnabledPanel)
							return;

						var coreService = desInterface.GetService(typeof(CoreUIService)) as CoreUIService;
						if (coreService == null)
							return;
						var codeEditor = coreService.GetCodeEditor();
						if (codeEditor != null && codeEditor.CodeEditorView is CodeEditor)
						{
							_codeEditor = (CodeEditor)codeEditor.CodeEditorView;
							scriptEditorPanel.Controls.Add(_codeEditor);
							_codeEditor.Dock = DockStyle.Fill;
							_codeEditor.SyntaxEditor.BorderStyle = VelneNo.Common.EditBorderStyle.None;

							_codeEditor.SyntaxEditor.Gutter.PenColor = GutterPenColor;
							_codeEditor.BorderStyle = BorderStyle.None;

							_codeEditor.Visible = true;

							flatScriptToolStrip.CodeEditor = _codeEditor;
							flatScriptToolStrip.ScriptEditor = null;//this should reset for proper AR Layout
							_scriptEditor = null;
						}
					}
				}
			}
		}
		/// <summary>
		/// The editor is resolved before Visible changes, so the code-editor branch sees the new
		/// enabled state. Listeners and the strip are updated after that. Focus goes to the syntax
		/// editor only when enabling.
		/// </summary>
		public void EnablePanel(bool a)
		{
			_isEnabledPanel = a;
			ReportDesignerUpdate();
			Visible = a;
			EnableChanged?.Invoke(a);
			flatScriptToolStrip.UpdateStrip();

			if (a && _codeEditor != null)
			{
				_codeEditor.SyntaxEditor.Focus();
			}
		}
		/// <summary>
		/// Enabling switches the designer to script editing before the panel is shown. Disabling
		/// only hides the panel.
		/// </summary>
		public void EnableScripting(bool a)
		{
			if (a)
				ReportDesigner.ExecuteAction(DesignerAction.EditScript);
			EnablePanel(a);
		}
		public void PreviewReport()
		{
			flatScriptToolStrip.PreviewAction?.Invoke();
		}

		/// <summary>
		/// Each call adds another handler rather than replacing the existing ones, and
		/// PreviewReport runs all of them.
		/// </summary>
		public void SetPreviewAction(Action a)
		{
			flatScriptToolStrip.PreviewAction += a;
		}

		/// <summary>
		/// Runs the strip's back action, which the constructor set up to disable scripting and
		/// return to the designer.
		/// </summary>
		public void CloseScriptEditor()
		{
			flatScriptToolStrip.BackAction?.Invoke();
		}

		public void Undo()
		{
			flatScriptToolStrip.Undo();
		}

		public void Redo()
		{
			flatScriptToolStrip.Redo();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.scriptEditorPanel = new System.Windows.Forms.Panel();
			this.flatScriptToolStrip = new GrapeCity.ActiveReports.Design.Controls.FlatScriptToolStrip();
			this.SuspendLayout();
			// 
			// scriptEditorPanel
			// 
			this.scriptEditorPanel.BackColor = System.Drawing.Color.LightGray;
			this.scriptEditorPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.scriptEditorPanel.Location = new System.Drawing.Point(0, 45);
			this.scriptEditorPanel.Name = "scriptEditorPanel";
			this.scriptEditorPanel.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
			this.scriptEditorPanel.Size = new System.Drawing.Size(840, 536);
			this.scriptEditorPanel.TabIndex = 1;
			// 
			// flatScriptToolStrip
			// 
			this.flatScriptToolStrip.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
			this.flatScriptToolStrip.Dock = System.Windows.Forms.DockStyle.Top;
			this.flatScriptToolStrip.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.flatScriptToolStrip.ForeColor = System.Drawing.Color.Black;
			this.flatScriptToolStrip.Location = new System.Drawing.Point(0, 0);
			this.flatScriptToolStrip.Name = "flatScriptToolStrip";
			this.flatScriptToolStrip.Size = new System.Drawing.Size(840, 40);
			this.flatScriptToolStrip.TabIndex = 0;
			// 
			// FlatScriptEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.scriptEditorPanel);
			this.Controls.Add(this.flatScriptToolStrip);
			this.Name = "FlatScriptEditor";
			this.Size = new System.Drawing.Size(840, 581);
			this.ResumeLayout(false);

		}

		private GrapeCity.ActiveReports.Design.ArDesigner.Editor.ScriptEditor _scriptEditor;
		private GrapeCity.ActiveReports.Design.DdrDesigner.Editors.CodeEditor _codeEditor;

		private IComponent _currentReport;
		private System.ComponentModel.IContainer components;
		private FlatScriptToolStrip flatScriptToolStrip;
		private System.Windows.Forms.Panel scriptEditorPanel;

		private bool _isEnabledPanel;

		private FlatDesigner _reportDesigner;
	}
}
