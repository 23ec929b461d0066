/*
 * Hosts the report's script editing view in a panel under a FlatScriptToolStrip.
 * ReportDesignerUpdate finds the designer host through the report's site. If the root designer is
 * a ReportDesigner, it embeds that designer's ScriptEditor. Otherwise, and only while the panel is
 * enabled, it embeds the CodeEditor supplied by CoreUIService. Either way, the toolstrip receives
 * the hosted editor and the other editor reference is cleared. EnablePanel and EnableScripting
 * show or hide the view, and the toolstrip's back action turns scripting off and returns to the
 * layout view.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Editor;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using VelneNo.Common;

namespace GrapeCity.ActiveReports.Design.Controls
{
	[ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
	internal partial class FlatScriptEditor : UserControl
	{
		public bool IsEnabledPanel
		{
			get
			{
				return _isEnabledPanel;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public FlatDesigner ReportDesigner
		{
			get
			{
				return _reportDesigner;
			}
			set
			{
				// Null assignments are ignored, so the previous designer and toolstrip binding
				// stay in place.
				if (value == null)
				{
					return;
				}
				_reportDesigner = value;
				flatScriptToolStrip.ReportDesigner = value;
				ReportDesignerUpdate();
			}
		}

		public void ReportDesignerUpdate()
		{
			// ReportDesigner must already be assigned, because its Report is read here without a
			// null check.
			IComponent currentReport = ReportDesigner.Report;
			_currentReport = currentReport;

			var currentSite = _currentReport == null ? null : _currentReport.Site;
			if (currentSite != null)
			{
				var selectedDesignerHost = currentSite.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (selectedDesignerHost != null)
				{
					var ardesigner = selectedDesignerHost.GetDesigner(selectedDesignerHost.RootComponent) as ReportDesigner;
					if (ardesigner != null)
					{
						// Returning when the same script editor is already hosted avoids clearing
						// the panel and re-adding, restyling and refocusing the same control.
						if (_scriptEditor != null && _scriptEditor == ardesigner.MainView.ScriptEditor)
							return;

						// Clearing first detaches whichever editor was hosted before, so the panel
						// holds at most one editor.
						scriptEditorPanel.Controls.Clear();

						_scriptEditor = ardesigner.MainView.ScriptEditor;
						scriptEditorPanel.Controls.Add(_scriptEditor); 
						_scriptEditor.Dock = DockStyle.Fill;
						_scriptEditor.Visible = true;
						_scriptEditor.EditControl.BorderStyle = EditBorderStyle.None;
						_scriptEditor.BorderStyle = BorderStyle.None;
						_scriptEditor.EditControl.Gutter.PenColor = GutterPenColor;
						_scriptEditor.Focus();
						flatScriptToolStrip.ScriptEditor = _scriptEditor;
						// The toolstrip routes its commands by checking which editor is non-null,
						// so the other reference is cleared.
						flatScriptToolStrip.CodeEditor = null;
						_codeEditor = null;
					}
					else
					{
						scriptEditorPanel.Controls.Clear();
						_scriptEditor = null;
						// A non-section designer leaves the panel empty while it is disabled. The
						// code editor is attached only after EnablePanel(true).
						if (!_isEnabledPanel)
							return;
						var uiService = selectedDesignerHost.GetService(typeof(CoreUIService)) as CoreUIService;
						if (uiService == null)
							return;
						var codeEditor = uiService.GetCodeEditor();
						// The editor is attached only if its view really is a CodeEditor; any
						// other view type leaves the panel empty.
						if (codeEditor != null && codeEditor.CodeEditorView is CodeEditor)
						{
							_codeEditor = (CodeEditor)codeEditor.CodeEditorView;
							scriptEditorPanel.Controls.Add(_codeEditor);
							_codeEditor.Dock = DockStyle.Fill;
							_codeEditor.SyntaxEditor.BorderStyle = EditBorderStyle.None;
							_codeEditor.SyntaxEditor.Gutter.PenColor = GutterPenColor;
							_codeEditor.BorderStyle = BorderStyle.None;
							_codeEditor.Visible = true;
							flatScriptToolStrip.CodeEditor = _codeEditor;
							flatScriptToolStrip.ScriptEditor = null;
							_scriptEditor = null;
						}
					}
				}
			}
		}

		public void EnablePanel(bool val)
		{
			// The flag is set before ReportDesignerUpdate so that the code editor branch sees the
			// new state.
			_isEnabledPanel = val;
			ReportDesignerUpdate();
			Visible = val;
			// Listeners are notified after the visibility change, and the strip is refreshed
			// afterwards so its buttons reflect the editor just attached.
			EnableChanged?.Invoke(val);
			flatScriptToolStrip.UpdateStrip();
			if (val && _codeEditor != null)
				_codeEditor.SyntaxEditor.Focus();
		}

		public void EnableScripting(bool val)
		{
			if (val)
			{
				// The designer is switched to script editing before the panel is shown.
				ReportDesigner.ExecuteAction(DesignerAction.EditScript);
			}
			EnablePanel(val);
		}

		public FlatScriptEditor()
		{
			GutterPenColor = Color.LightGray;
			InitializeComponent();

			// The back action first disables the panel, then returns the designer to its layout
			// view, with a wait cursor shown meanwhile.
			flatScriptToolStrip.BackAction += () =>
			  {
				  Cursor = Cursors.WaitCursor;
				  EnableScripting(false);
				  ReportDesigner.ExecuteAction(DesignerAction.EditDesigner);
				  Cursor = Cursors.Default;
			  };
		}
		
		public void PreviewReport()
		{
			flatScriptToolStrip.PreviewAction?.Invoke();
		}

		public void SetPreviewAction(Action val)
		{
			// Handlers accumulate with +=, so each call adds another handler that PreviewReport
			// will run.
			flatScriptToolStrip.PreviewAction += val;
		}

		public void CloseScriptEditor()
		{
			// This reuses the back button's handler, so closing behaves exactly like clicking
			// Back.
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

		private void InitializeComponent()
		{
			scriptEditorPanel = new System.Windows.Forms.Panel();
			flatScriptToolStrip = new FlatScriptToolStrip();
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
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.scriptEditorPanel);
			this.Controls.Add(this.flatScriptToolStrip);
			this.Name = "FlatScriptEditor";
			this.Size = new System.Drawing.Size(840, 581);
			this.ResumeLayout(false);

		}

	}
}
