/*
 * Hosts a report designer's script editor in a panel below a toolbar strip, picking the editor
 * from the current report's designer host. Setting ReportDesigner runs ReportDesignerUpdate, which
 * either uses the script editor of a ReportDesigner root designer or, only while the panel is
 * enabled, fetches an ICodeEditor from the host's service container. The chosen editor is handed
 * to the toolbar, and the other editor reference is cleared on both sides. EnablePanel and
 * EnableScripting switch visibility and notify EnableChanged listeners, while the toolbar's back
 * action turns scripting off and opens the report explorer.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.Editor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class FlatScriptEditorControl : UserControl
	{
		private readonly Color GutterPenColor = Color.LightGray;
		public Action<bool> EnableChanged;
		private IScriptEditor? _scriptEditor;
		private ICodeEditor? _codeEditor;
		private IComponent? _currentReport;
		private bool _isEnabledPanel;

		private FlatDesigner? _reportDesigner;

		private IContainer? components = null;
		private FlatScriptToolStripControl flatScriptToolStrip;
		private Panel scriptEditorPanel;

		public FlatScriptEditorControl()
		{
			InitializeComponent();
			flatScriptToolStrip.BackAction += () =>
			{
				Cursor = Cursors.WaitCursor;
				EnableScripting(false);
				ReportDesigner.ExecuteAction(DesignerAction.OpenReportExplorer);
				Cursor = Cursors.Default;
			};
		}

		public bool IsEnabledPanel
		{
			get { return _isEnabledPanel; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public FlatDesigner? ReportDesigner
		{
			get
			{
				return _reportDesigner;
			}

			set
			{
				// A null assignment is ignored, so the previous designer and hosted editor stay in
				// place.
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
			_currentReport = ReportDesigner.Report;
			ISite? currentReportSite = _currentReport?.Site;

			if (currentReportSite != null)
			{
				var designHost = currentReportSite.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (designHost != null)
				{
					if (designHost.GetDesigner(designHost.RootComponent) is ReportDesigner reportDesigner)
					{
						// Returning early when the same editor instance is already hosted avoids
						// clearing, re-adding and re-running SetupEditor on it.
						if (_scriptEditor != null && _scriptEditor == reportDesigner.ScriptEditor)
						{
							return;
						}

						scriptEditorPanel.Controls.Clear();

						_scriptEditor = reportDesigner.ScriptEditor;
						scriptEditorPanel.Controls.Add((_scriptEditor as UserControl)!);
						_scriptEditor.SetupEditor();

                        flatScriptToolStrip.ScriptEditor = _scriptEditor;
						flatScriptToolStrip.CodeEditor = null;
						_codeEditor = null;
					}
					else
					{
						// The panel is emptied even while disabled, so a previously hosted code
						// editor is removed before the enabled check returns.
						scriptEditorPanel.Controls.Clear();
                        
						if(!_isEnabledPanel)
						{
							return;
						}

						var codeEditor = (designHost.GetService(typeof(IServiceContainer)) as IServiceContainer)
							!.GetService(typeof(ICodeEditor)) as ICodeEditor;
						if (codeEditor == null)
						{
							return;
						}

						if (codeEditor is not null)
						{
							_codeEditor = codeEditor;
							scriptEditorPanel.Controls.Add((_codeEditor as UserControl)!);
							_codeEditor.SetupEditor();

							flatScriptToolStrip.CodeEditor = _codeEditor;
							flatScriptToolStrip.ScriptEditor = null;
							_scriptEditor = null;
						}
					}
				}
			}
		}

		public void EnablePanel(bool isEnable)
		{
			// The flag must be set before ReportDesignerUpdate, because that method reads it to
			// decide whether to host the code editor.
			_isEnabledPanel = isEnable;
			ReportDesignerUpdate();
			Visible = isEnable;
			EnableChanged?.Invoke(isEnable);
			flatScriptToolStrip.UpdateStrip();
			// Only the code editor receives focus; a hosted script editor is left as is.
			if (isEnable && _codeEditor != null)
			{
				_codeEditor.Focus();
			}
		}

		public void EnableScripting(bool isEnable)
		{
			if (isEnable)
			{

				// The script is added only when enabling, and before EnablePanel makes the editor
				// visible.
				ReportDesigner.ExecuteAction(DesignerAction.AddScript);
			}

			EnablePanel(isEnable);
		}

		public void PreviewReport()
		{
			flatScriptToolStrip.PreviewAction?.Invoke();
		}

		public void SetPreviewAction(Action previewAction)
		{
			// Handlers accumulate with +=, so PreviewReport invokes every action registered so
			// far.
			flatScriptToolStrip.PreviewAction += previewAction;
		}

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
			scriptEditorPanel = new Panel();
			flatScriptToolStrip = new FlatScriptToolStripControl();
			SuspendLayout();

			scriptEditorPanel.BackColor = Color.LightGray;
			scriptEditorPanel.Dock = DockStyle.Fill;
			scriptEditorPanel.Location = new Point(0, 45);
			scriptEditorPanel.Name = "scriptEditorPanel";
			scriptEditorPanel.Padding = new Padding(0, 1, 0, 0);
			scriptEditorPanel.Size = new Size(840, 536);
			scriptEditorPanel.TabIndex = 1;

			flatScriptToolStrip.BackColor = Color.FromArgb(241, 241, 241);
			flatScriptToolStrip.Dock = DockStyle.Top;
			flatScriptToolStrip.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			flatScriptToolStrip.ForeColor = Color.Black;
			flatScriptToolStrip.Location = new Point(0, 0);
			flatScriptToolStrip.Name = "flatScriptToolStrip";
			flatScriptToolStrip.Size = new Size(840, 40);
			flatScriptToolStrip.TabIndex = 0;

			AutoScaleDimensions = new SizeF(96F, 96F);
			AutoScaleMode = AutoScaleMode.Dpi;
			Controls.Add(scriptEditorPanel);
			Controls.Add(flatScriptToolStrip);
			Name = "FlatScriptEditor";
			Size = new Size(840, 581);
			ResumeLayout(false);
		}
	}
}
