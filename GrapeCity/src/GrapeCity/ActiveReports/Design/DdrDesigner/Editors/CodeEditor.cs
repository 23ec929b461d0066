/*
 * Hosts a script editor for a page report's Code property, showing only the part of the script
 * this report may edit. The constructor resolves the designer host, change service, master content
 * service, report and its designer, splits the stored script into a master prefix and an editable
 * part, and loads the editable part. Each text change marks the editor dirty and tells the live
 * preview service. Leave, LostFocus and ModifiedChanged all lead to FlushInternal, which raises a
 * component change and writes the prefix plus the editor text back through the designer's shadow
 * Code property. The remaining members pass theming, focus, clipboard and undo calls to the inner
 * editor.
 */
#nullable disable warnings
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils;
using GrapeCity.ActiveReports.Design.Editor;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Design.Win.Internal;
using VelneNo.Common;
using VelneNo.Editor;
using VelneNo.Editor.TextSource;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors
{
    /// <summary>
    /// Implements IContextSelector to report the code UI context, and IColorableControl so a theme
    /// manager can colour the gutter.
    /// </summary>
    internal sealed class CodeEditor : UserControl, ICodeEditor, IContextSelector, IColorableControl
    {
        #region fields
        private SyntaxEdit _syntaxEditor;
        private EditorTextSource _textSource;
        private readonly IServiceProvider _serviceProvider;
        private readonly IDesignerHost _host;
        private IContainer components;
        private readonly IComponentChangeService _componentChangeService;
        private readonly PageReport _report;
        private readonly ReportDesigner _designer;
        private readonly IMasterContentService _masterContentService;
        /// <summary>
        /// Holds the master part of the script for a child report and is empty for a master report;
        /// it stays null when the constructor returns early.
        /// </summary>
        private readonly string _masterCode;
        /// <summary>
        /// Set by every text change and cleared by FlushInternal; it decides whether a flush writes
        /// anything.
        /// </summary>
        private bool _needFlush;
        private IARDesignerService _endUserDesignerService;
        #endregion

        #region constructors

        /// <summary>
        /// Localizes the shared strings for the current UI culture before the controls are built,
        /// so InitializeComponent runs with localized strings.
        /// </summary>
        private CodeEditor()
        {
            StringConsts.Localize(Thread.CurrentThread.CurrentUICulture);
            InitializeComponent();
        }

        /// <summary>
        /// Applies theme settings once the control is created, not in the constructor.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.UpdateThemeSettings(this);
        }

        public CodeEditor(IServiceProvider serviceProvider)
            : this()
        {
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");

            _serviceProvider = serviceProvider;
            _host = _serviceProvider.GetService(typeof (IDesignerHost)) as IDesignerHost;
            // Without a designer host, master content service or PageReport the editor is left
            // blank and unhooked, and no text change is ever saved.
            if (_host == null)
                return;

            _componentChangeService = _serviceProvider.GetService(typeof (IComponentChangeService)) as IComponentChangeService;
            _masterContentService = _serviceProvider.GetService(typeof (IMasterContentService)) as IMasterContentService;
            if (_masterContentService == null)
                return;

            _report = _host.RootComponent as PageReport;
            if (_report == null)
                return;

            // May be null when the report's designer is not a ReportDesigner; GetEditableCode and
            // GetMasterCode then return empty strings.
            _designer = _host.GetDesigner(_report.Report) as ReportDesigner;
            // A master report edits the whole master section itself, so there is no prefix to
            // keep; a child report keeps the master code read from the report here.
            _masterCode = _masterContentService.IsMaster ? string.Empty : GetMasterCode();

            // The editor shows only the editable part of the script; the master part is kept aside
            // in _masterCode and put back in front when the script is saved.
            _syntaxEditor.Text = GetEditableCode();
            _syntaxEditor.TextChanged += syntaxEditor_TextChanged;
            _syntaxEditor.ContextMenuStrip = new ContextMenuStrip();
            _syntaxEditor.ContextMenuStrip.Opening += ContextMenuStrip_Opening;

            // The package service and its theme manager are optional; when present, the control is
            // added here and removed again when it is disposed.
            var themeManager = (_serviceProvider.GetService(typeof (IPackageService)) as IPackageService)?.ThemeManager;
            themeManager?.AddControl(this);

            Disposed += (a, b) =>
            {
                themeManager?.RemoveControl(this);
            };
        }

        /// <summary>
        /// The strip has no items of its own; its Opening event shows the designer's script editor
        /// menu at the cursor through the report site's menu command service.
        /// </summary>
        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            if (_report == null)
                return;

            ((IMenuCommandService)_report.Site.GetService(typeof(IMenuCommandService))).ShowContextMenu(ReportDesignerCommands.SelectedScriptEditorMenu, Cursor.Position.X, Cursor.Position.Y);
        }

        /// <summary>
        /// Returns nothing once Dispose has nulled the editor. Otherwise it returns two elements:
        /// the background colour goes to both this control and the gutter brush, and the text
        /// colour goes to the line numbers.
        /// </summary>
        public IEnumerable<ColorableElement> GetElements()
        {
            if (_syntaxEditor == null)
                return Enumerable.Empty<ColorableElement>();
            // Drops the editor border while the theme colours are applied.
            _syntaxEditor.BorderStyle = EditBorderStyle.None;
            return new[]
            {
                new ColorableElement{ControlType = ControlType.ScriptEditorGutter, ElementType = ElementType.Background, ApplyColor = a => BackColor = _syntaxEditor.Gutter.BrushColor = a},
                new ColorableElement{ControlType = ControlType.ScriptEditorGutter, ElementType = ElementType.Text, ApplyColor = a => _syntaxEditor.Gutter.LineNumbersForeColor = a}
            };
        }

        public IEnumerable<IColorableControl> GetChildControls()
        {
            return Enumerable.Empty<IColorableControl>();
        }

        public Action<IColorableControl> ReApplyColors { get; set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_syntaxEditor != null)
                {
                    // Unhooks every editor event wired in the constructor or InitializeComponent
                    // before disposing the editor, so no handler runs against the nulled field.
                    _syntaxEditor.TextChanged -= syntaxEditor_TextChanged;
                    _syntaxEditor.Leave -= syntaxEditor_Leave;
                    _syntaxEditor.LostFocus -= syntaxEditor_LostFocus;
                    _syntaxEditor.ModifiedChanged -= syntaxEditor_ModifiedChanged;
                    _syntaxEditor.Dispose();
                    _syntaxEditor = null;
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The editor and text source are created inside the components container, which Dispose
        /// releases. Leave, LostFocus and ModifiedChanged are wired here, but TextChanged is wired
        /// only in the constructor after every service is found.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._syntaxEditor = new VelneNo.Editor.SyntaxEdit(this.components);
            this._textSource = new GrapeCity.ActiveReports.Design.Win.Internal.EditorTextSource(this.components);
            this.SuspendLayout();
            // 
            // syntaxEditor
            // 
            this._syntaxEditor.AcceptReturns = true;
            this._syntaxEditor.AcceptTabs = true;
            this._syntaxEditor.AllowDrop = true;
            this._syntaxEditor.AutoCorrectDelimiters = new char[] {
        ' ',
        '.',
        ',',
        ';',
        ':',
        '\r',
        '\t'};
            this._syntaxEditor.AutoCorrection = false;
            this._syntaxEditor.BackColor = System.Drawing.SystemColors.Window;
            this._syntaxEditor.BorderStyle = VelneNo.Common.EditBorderStyle.System;
            this._syntaxEditor.Cursor = System.Windows.Forms.Cursors.IBeam;
            this._syntaxEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this._syntaxEditor.FirstSearch = true;
            this._syntaxEditor.Font = new System.Drawing.Font("Courier New", 10F);
            this._syntaxEditor.HideCaret = false;
            this._syntaxEditor.Lexer = new GrapeCity.ActiveReports.Design.DdrDesigner.Controls.VbSnippetParser();
            this._syntaxEditor.LineTerminator = "\r\n";
            this._syntaxEditor.Location = new System.Drawing.Point(0, 0);
            this._syntaxEditor.Modified = false;
            this._syntaxEditor.Name = "_syntaxEditor";
            this._syntaxEditor.Position = new System.Drawing.Point(0, 0);
            this._syntaxEditor.SearchPos = new System.Drawing.Point(0, 0);
            this._syntaxEditor.Size = new System.Drawing.Size(256, 200);
            this._syntaxEditor.Strings = new string[0];
            this._syntaxEditor.TabIndex = 0;
            this._syntaxEditor.Text = "";
            this._syntaxEditor.Transparent = false;
            this._syntaxEditor.WordWrap = false;
            this._syntaxEditor.WrapAtMargin = false;
            this._syntaxEditor.Gutter.Width = 16;
            this._syntaxEditor.Gutter.Options = VelneNo.Editor.GutterOptions.PaintLineNumbers | VelneNo.Editor.GutterOptions.PaintLinesOnGutter | VelneNo.Editor.GutterOptions.PaintBookMarks | VelneNo.Editor.GutterOptions.PaintLineModificators | VelneNo.Editor.GutterOptions.SelectLineOnClick;
            this._syntaxEditor.Gutter.LineNumbersAlignment = System.Drawing.StringAlignment.Far;
            this._syntaxEditor.Outlining.AllowOutlining = true;
            this._syntaxEditor.Leave += syntaxEditor_Leave;
            this._syntaxEditor.LostFocus += syntaxEditor_LostFocus;
            this._syntaxEditor.ModifiedChanged += new System.EventHandler(this.syntaxEditor_ModifiedChanged);
            // 
            // textSource
            // 
            this._textSource.ActiveEdit = null;
            this._textSource.BracesOptions = VelneNo.Editor.TextSource.BracesOptions.Highlight | VelneNo.Editor.TextSource.BracesOptions.HighlightBounds | VelneNo.Editor.TextSource.BracesOptions.TempHighlight;
            this._textSource.LineTerminator = "\r\n";
            this._textSource.Modified = false;
            this._textSource.Position = new System.Drawing.Point(0, 0);
            this._textSource.ReadOnly = false;
            this._textSource.State = VelneNo.Editor.TextSource.NotifyState.SyntaxChanged;
            this._textSource.Strings = new string[0];
            this._textSource.UndoLimit = 0;
            this.Controls.Add(this._syntaxEditor);
            this.Name = "CodeEditor";
            this.Size = new System.Drawing.Size(256, 200);
            this.Leave += OnLeave;
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// The control itself is the view that callers place in the designer.
        /// </summary>
        public Control CodeEditorView { get { return this; } }

        /// <summary>
        /// Called on Leave and on LostFocus. When both fire, the second call finds _needFlush
        /// cleared and writes nothing.
        /// </summary>
        public void Flush()
        {
            FlushInternal();
            // Resetting Modified raises ModifiedChanged, which calls FlushInternal again; it
            // returns at once because _needFlush was already cleared.
            _syntaxEditor.Modified = false;
        }

        /// <summary>
        /// The change notification is raised before the new value is written, with null old and new
        /// values and the report's Code property descriptor as the member.
        /// </summary>
        private void FlushInternal()
        {
            // Only saves after a text change, so focus moves and Modified toggles without edits do
            // not raise change events.
            if (!_needFlush)
                return;

            try
            {
                // Inside a designer transaction the change notification is left out here.
                if (!_host.InTransaction)
                {
                    if (_componentChangeService != null)
                    {
                        var member = TypeDescriptor.GetProperties(_report.Report)["Code"];
                        _componentChangeService.OnComponentChanged(_report.Report, member, null, null);
                    }
                }

                // The stored script is always master prefix plus editor text, e.g. master "A" and
                // edited "B" are saved as "AB".
                _designer.ShadowProperties["Code"].SetValue(_report.Report, _masterCode + _syntaxEditor.Text);
            }
            finally
            {
                // Cleared even when the save throws, so a failed save is not retried until the
                // text changes again.
                _needFlush = false;
            }
        }

        /// <summary>
        /// Tells the designer that the code UI context is active while this editor is selected.
        /// </summary>
        Guid IContextSelector.UserContext { get { return UIContexts2.CodeUIContext; } }

        /// <summary>
        /// Resolved on first use and cached. A null lookup result is stored as null, so the lookup
        /// runs again on the next access.
        /// </summary>
        private IARDesignerService EUDService { get {return _endUserDesignerService ??= _report.Site.GetService(typeof (IARDesignerService)) as IARDesignerService; } }

        #region event handlers
        /// <summary>
        /// Passes both the report's Code value and the editable text only, so the listener gets the
        /// script state from before any flush alongside the new text.
        /// </summary>
        private void syntaxEditor_TextChanged(object sender, EventArgs e)
        {
            _needFlush = true;

            // Notify EUD live preview about script change - ability type any chars in script editor
            if (EUDService != null)
                EUDService.OnScriptChanged(_report.Report.Code, _syntaxEditor.Text);

        }

        /// <summary>
        /// Handles Leave on the user control itself and only closes the search dialog; saving
        /// happens in the inner editor's own Leave handler.
        /// </summary>
        private void OnLeave(object sender, EventArgs e)
        {
            // close "Find and Replace" dialog window if it's shown
            if (_syntaxEditor?.SearchDialog?.Visible ?? false)
                _syntaxEditor.SearchDialog.Close();
        }

        private void syntaxEditor_Leave(object sender, EventArgs e)
        {
            Flush();
        }

        private void syntaxEditor_LostFocus(object sender, EventArgs e)
        {
            Flush();
        }

        /// <summary>
        /// Calls FlushInternal rather than Flush, because Flush sets Modified itself and would
        /// trigger this handler again.
        /// </summary>
        private void syntaxEditor_ModifiedChanged(object sender, EventArgs e)
        {
            FlushInternal();
        }
        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets only the editable part; the master prefix is never included.
        /// </summary>
        public string Content
        {
            get
            {
                return _syntaxEditor.Text;
            }
            internal set
            {
                _syntaxEditor.Text = value;
            }
        }

        /// <summary>
        /// Reads the stored script through the shadow property, fixes its format, then splits it.
        /// For example, if a script splits into master "A" and child "B", a master report edits "A"
        /// and a child report edits "B".
        /// </summary>
        private string GetEditableCode()
        {
            if (_designer == null)
                return string.Empty;

            var code = _designer.ShadowProperties["Code"].GetValue(_report.Report) as string;
            code = GrapeCity.ActiveReports.Design.Win.Internal.ScriptFormatter.FixScript(code);

            if (_masterContentService == null)
                return code;

            // The same fixed script is split into master and child parts; the master report edits
            // the master part and a child report edits its own part.
            return _masterContentService.IsMaster ? _masterContentService.GetCode(code).MasterCode : _masterContentService.GetCode(code).ChildCode;
        }

        /// <summary>
        /// Uses the same read, fix and split steps as GetEditableCode, so the prefix kept aside
        /// matches the part left out of the editor.
        /// </summary>
        private string GetMasterCode()
        {
            if (_designer == null || _masterContentService == null)
                return string.Empty;

            var code = _designer.ShadowProperties["Code"].GetValue(_report.Report) as string;
            code = GrapeCity.ActiveReports.Design.Win.Internal.ScriptFormatter.FixScript(code);

            return _masterContentService.GetCode(code).MasterCode;
        }

        internal SyntaxEdit SyntaxEditor => _syntaxEditor;
        #endregion

        #region ICodeEditor
        /// <summary>
        /// Makes the control borderless and fill-docked with a light grey gutter line, then shows
        /// it.
        /// </summary>
        public void SetupEditor()
        {
            Dock = DockStyle.Fill;
            _syntaxEditor.BorderStyle = EditBorderStyle.None;
            _syntaxEditor.Gutter.PenColor = System.Drawing.Color.LightGray;
            BorderStyle = System.Windows.Forms.BorderStyle.None;
            Visible = true;
        }

        /// <summary>
        /// Implemented explicitly because Control already has its own Focus method; this form
        /// passes focus to the inner editor, not to the user control.
        /// </summary>
        void ICodeEditor.Focus() => _syntaxEditor.Focus();

        /// <summary>
        /// Undo and redo work on the editor's text source, while the clipboard calls below work on
        /// its selection.
        /// </summary>
        public bool CanRedo() => _syntaxEditor.Source.CanRedo();

        public bool CanUndo() => _syntaxEditor.Source.CanUndo();

        /// <summary>
        /// Adds the caller's handler straight to the inner editor's event; nothing here removes it.
        /// </summary>
        public void SubscribeToSelectionChanged(EventHandler handler) => _syntaxEditor.Selection.SelectionChanged += handler;

        public void SubscribeToTextChanged(EventHandler handler) => _syntaxEditor.TextChanged += handler;

        public void Copy() => _syntaxEditor.Selection.Copy();

        public void Cut() => _syntaxEditor.Selection.Cut();

        public void Paste() => _syntaxEditor.Selection.Paste();

        public bool CanPaste() => _syntaxEditor.Selection.CanPaste();

        public void Redo() => _syntaxEditor.Source.Redo();

        public void Undo() => _syntaxEditor.Source.Undo();

        public bool CanCopy() => _syntaxEditor.Selection.CanCopy();

        public bool CanCut() => _syntaxEditor.Selection.CanCut();

        /// <summary>
        /// Setting this replaces the current selection with the given text.
        /// </summary>
        public string SelectedText
        {
            get { return _syntaxEditor.Selection.SelectedText; }
            set { _syntaxEditor.Selection.SelectedText = value; }
        }
        #endregion
    }
}
