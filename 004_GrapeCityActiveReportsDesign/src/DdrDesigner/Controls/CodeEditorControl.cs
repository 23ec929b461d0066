/*
 * Hosts a syntax-highlighting editor for a report's script code inside the report designer. The
 * constructor gets the designer services, reads the report's Code through the designer's shadow
 * property, splits it with the master content service and shows only the editable part; for a
 * child report the master part is kept aside in _masterCode. Typing sets _needFlush, and leaving
 * the editor, losing focus or a change in its modified state writes _masterCode plus the editor
 * text back to the shadow property. The remaining members pass clipboard, undo, selection and
 * theme colour requests on to the editor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils;
using GrapeCity.ActiveReports.Design.Editor;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using VelneNo.Common;
using VelneNo.Editor;
using VelneNo.Editor.TextSource;
using VelneNo.Syntax.Lexer;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Controls
{
    internal sealed class CodeEditorControl : UserControl, ICodeEditor, IContextSelector, IColorableControl
    {
        private SyntaxEdit _syntaxEditor;
        private VelneNo.Editor.TextSource.TextSource _textSource;
        private readonly IServiceProvider _serviceProvider;
        private readonly IDesignerHost _host;
        private System.ComponentModel.IContainer components;
        private readonly IComponentChangeService _componentChangeService;
        private readonly PageReport _report;
        private readonly ReportDesigner _designer;
        private readonly IMasterContentService _masterContentService;
        /// <summary>
        /// Empty when the report is itself a master or the constructor stopped early; otherwise it
        /// is put in front of the edited text on every flush, so the master section survives while
        /// only child code is shown.
        /// </summary>
        private readonly string _masterCode;
        /// <summary>
        /// Set by every text change and cleared by FlushInternal, so flush triggers that fire with
        /// no edit in between do no work.
        /// </summary>
        private bool _needFlush;
        /// <summary>
        /// Filled on first use by EUDService.
        /// </summary>
        private IARDesignerService _endUserDesignerService;

        /// <summary>
        /// Runs localization before InitializeComponent; the public constructor chains here so the
        /// editor exists before its Text is assigned.
        /// </summary>
        private CodeEditorControl()
        {
            StringConsts.Localize(Thread.CurrentThread.CurrentUICulture);
            InitializeComponent();
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            DesignerUtilities.UpdateThemeSettings(this);
        }

        public CodeEditorControl(IServiceProvider serviceProvider) : this()
        {
            if (serviceProvider == null)
            {
                throw new ArgumentNullException(nameof(serviceProvider));
            }

            _serviceProvider = serviceProvider;
            _host = _serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            // Each early return leaves the text empty and TextChanged unhooked, so _needFlush
            // stays false and the Leave/LostFocus flushes wired in InitializeComponent return at
            // once.
            if (_host == null) return;
            _componentChangeService = _serviceProvider.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            _masterContentService = _serviceProvider.GetService(typeof(IMasterContentService)) as IMasterContentService;
            if (_masterContentService == null) return;
            _report = _host.RootComponent as PageReport;
            if (_report == null) return;
            _designer = _host.GetDesigner(_report.Report) as ReportDesigner;
            // Computed before the text is loaded, because both read the same shadow Code value.
            _masterCode = _masterContentService.IsMaster ? string.Empty : GetMasterCode();
            // Text is set before TextChanged is hooked, so loading the initial code neither marks
            // a flush nor reports a script change.
            _syntaxEditor.Text = GetEditableCode();
            _syntaxEditor.TextChanged += syntaxEditor_TextChanged;
            _syntaxEditor.ContextMenuStrip = new ContextMenuStrip()
            {
                Renderer = ColorableToolStrip.Instance,
                Font = DefaultFontFactory.ApplicationDefaultFont
            };
            _syntaxEditor.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
            var themeManager = (_serviceProvider.GetService(typeof(IPackageService)) as IPackageService)?.ThemeManager;
            themeManager?.AddControl(this);
            // The lambda captures the same theme manager that registered the control, so removal
            // on dispose targets it.
            Disposed += (sender, args) => { themeManager?.RemoveControl(this); };
        }

        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            if (_report == null)
                return;
            // The editor's own strip is left empty; opening it shows the designer's script-editor
            // menu at the cursor instead.
            var menuService = (IMenuCommandService)_report.Site.GetService(typeof(IMenuCommandService));
            menuService.ShowContextMenu(ExplorerCommands.SelectedScriptEditorMenu, Cursor.Position.X, Cursor.Position.Y);
        }

        #region IColorableControl implementation
        public IEnumerable<ColorableElement> GetElements()
        {
            // The editor is null after Dispose, and then there is nothing to colour.
            if (_syntaxEditor == null)
                return Enumerable.Empty<ColorableElement>();
            // Theming also drops the editor border, since the themed background covers it.
            _syntaxEditor.BorderStyle = EditBorderStyle.None;
            return new[]
           {
                new ColorableElement()
                {
                    // Background colour goes to both the control and the gutter so they match;
                    // text colour only changes the gutter line numbers.
                    ControlType = ControlType.CodeTextbox,
                    ElementType = ElementType.Background,
                    ApplyColor = color => BackColor = _syntaxEditor.Gutter.BrushColor = color,
                },
                new ColorableElement()
                {
                    ControlType = ControlType.CodeTextbox,
                    ElementType = ElementType.Text,
                    ApplyColor = color => _syntaxEditor.Gutter.LineNumbersForeColor = color
                }
            };
        }

        public IEnumerable<IColorableControl> GetChildControls()
        {
            return Enumerable.Empty<IColorableControl>();
        }

        public Action<IColorableControl> ReApplyColors { get; set; }
        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_syntaxEditor != null)
                {
                    // Unhooks handlers added both in the constructor and in InitializeComponent
                    // before disposing the editor, so no handler runs against a disposed editor.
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

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._syntaxEditor = new VelneNo.Editor.SyntaxEdit(this.components);
            this._textSource = new VelneNo.Editor.TextSource.TextSource(this.components);
            this.SuspendLayout();
            // 
            // _syntaxEditor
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
            this._syntaxEditor.BorderStyle = VelneNo.Common.EditBorderStyle.Left;
            this._syntaxEditor.Cursor = System.Windows.Forms.Cursors.IBeam;
            this._syntaxEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this._syntaxEditor.FirstSearch = true;
            this._syntaxEditor.Font = new System.Drawing.Font("Courier New", 10F);
            this._syntaxEditor.HideCaret = false;
            this._syntaxEditor.Lexer = new VbSnippetParser();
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
            this._syntaxEditor.Gutter.Options = (VelneNo.Editor.GutterOptions)(((((VelneNo.Editor.GutterOptions.ShowBookmarks | VelneNo.Editor.GutterOptions.ShowErrorMarks) 
            | VelneNo.Editor.GutterOptions.ShowLineNumbers) 
            | VelneNo.Editor.GutterOptions.ShowBreakpoints) 
            | VelneNo.Editor.GutterOptions.ShowOutlining));
            this._syntaxEditor.Gutter.LineNumbersAlignment = System.Drawing.StringAlignment.Far;
            this._syntaxEditor.Outlining.AllowOutlining = true;
            this._syntaxEditor.Leave += new System.EventHandler(this.syntaxEditor_Leave);
            this._syntaxEditor.LostFocus += new System.EventHandler(this.syntaxEditor_LostFocus);
            this._syntaxEditor.ModifiedChanged += new System.EventHandler(this.syntaxEditor_ModifiedChanged);
            // 
            // _textSource
            // 
            this._textSource.ActiveEdit = null;
            this._textSource.BracesOptions = ((VelneNo.Editor.TextSource.BracesOptions)(((VelneNo.Editor.TextSource.BracesOptions.CheckAheadOpen | VelneNo.Editor.TextSource.BracesOptions.CheckAheadClose) 
            | VelneNo.Editor.TextSource.BracesOptions.HighLightMatchingOpen)));
            this._textSource.LineTerminator = "\r\n";
            this._textSource.Modified = false;
            this._textSource.Position = new System.Drawing.Point(0, 0);
            this._textSource.ReadOnly = false;
            this._textSource.State = ((VelneNo.Editor.TextSource.NotifyState)((VelneNo.Editor.TextSource.NotifyState.Edit | VelneNo.Editor.TextSource.NotifyState.Unknown)));
            this._textSource.Strings = new string[0];
            this._textSource.UndoLimit = 0;
            // 
            // CodeEditorControl
            // 
            this.Controls.Add(this._syntaxEditor);
            this.Name = "CodeEditor";
            this.Size = new System.Drawing.Size(256, 200);
            this.Leave += new System.EventHandler(this.OnLeave);
            this.ResumeLayout(false);

        }
        #endregion

        public Control CodeEditorView
        {
            get { return this; }
        }

        public void Flush()
        {
            FlushInternal();
            // If clearing Modified raises ModifiedChanged, FlushInternal returns at once because
            // _needFlush was already cleared.
            _syntaxEditor.Modified = false;
        }

        #region ICodeEditor implementation

        private void FlushInternal()
        {
            if (!_needFlush)
                return;
            try
            {
                // generate event only if we aren't in transaction
                if (!_host.InTransaction && _componentChangeService != null)
                {
                    // The change notification names the Code property and passes null old and new
                    // values.
                    var property = TypeDescriptor.GetProperties(_report.Report)[nameof(PageReportModel.PageReport.Code)];
                    _componentChangeService.OnComponentChanged(_report.Report, property, null, null);
                }

                // The stored script is the two strings joined with no separator; for example,
                // _masterCode "M\r\n" with editor text "X" stores "M\r\nX".
                _designer.ShadowProperties[nameof(PageReportModel.PageReport.Code)].SetValue(
                    _report.Report, _masterCode + _syntaxEditor.Text);
            }
            finally
            {
                // The flag is cleared even when the write throws, so a failed write is not retried
                // until the next edit.
                _needFlush = false;
            }
        }
        #endregion ICodeEditor implementation

        #region IContextSelector implementation
        Guid IContextSelector.UserContext => UIContexts.CodeUIContext;
        #endregion

        private IARDesignerService EUDService
        {
            get
            {
                // A null lookup result is not cached, so the service is looked up again on each
                // access until one is found.
                return _endUserDesignerService ?? (_endUserDesignerService = _report.Site.GetService(typeof(IARDesignerService)) as IARDesignerService);
            }
        }

        #region SyntaxEditor events
        private void syntaxEditor_TextChanged(object sender, EventArgs e)
        {
            _needFlush = true;
            if (EUDService != null)
            {
                // Passes the report's current Code, which does not yet hold the unflushed edit, as
                // the old script and the editor text as the new one.
                EUDService.OnScriptChanged(_report.Report.Code, _syntaxEditor.Text);
            }
        }

        private void OnLeave(object sender, EventArgs e)
        {
            // Leaving the whole control closes an open search dialog so it does not stay attached
            // to a hidden editor.
            if (_syntaxEditor?.SearchDialog?.Visible == true)
            {
                _syntaxEditor.SearchDialog.Close();
            }
        }

        private void syntaxEditor_Leave(object sender, EventArgs e)
        {
            Flush();
        }

        private void syntaxEditor_LostFocus(object sender, EventArgs e)
        {
            // Leave and LostFocus can both fire for one focus change; the second Flush finds
            // _needFlush false and only clears Modified.
            Flush();
        }

        private void syntaxEditor_ModifiedChanged(object sender, EventArgs e)
        {
            // Writes pending text without resetting Modified, unlike Flush.
            FlushInternal();
        }
        #endregion

        public string Content
        {
            get { return _syntaxEditor.Text; }
            // Assigning here raises TextChanged, so the new text is marked for the next flush.
            internal set { _syntaxEditor.Text = value; }
        }

        private string GetEditableCode()
        {
            // Without a designer the shadow property cannot be read, so the editor starts empty.
            if (_designer == null)
                return string.Empty;
            var masterCode = _designer.ShadowProperties[nameof(PageReportModel.PageReport.Code)].GetValue(_report.Report) as string;
            // The script is normalized before splitting, so master and child parts are cut from
            // the same form that GetMasterCode uses.
            masterCode = ScriptFormatter.FixScript(masterCode);
            if (_masterContentService == null)
                return masterCode;
            // A master report edits its master section; a child edits only its own section, and
            // the master part is restored from _masterCode on flush.
            return _masterContentService.IsMaster ? _masterContentService.GetCode(masterCode).MasterCode : _masterContentService.GetCode(masterCode).ChildCode;
        }

        private string GetMasterCode()
        {
            if (_designer == null || _masterContentService == null)
                return string.Empty;
            var masterCode = _designer.ShadowProperties[nameof(PageReportModel.PageReport.Code)].GetValue(_report.Report) as string;
            masterCode = ScriptFormatter.FixScript(masterCode);
            // Uses the same read and normalize steps as GetEditableCode but always returns the
            // master section.
            return _masterContentService.GetCode(masterCode).MasterCode;
        }

        public void SetupEditor()
        {
            Dock = DockStyle.Fill;
            // Removes the editor and control borders and lightens the gutter line for embedding in
            // a docked host.
            SyntaxEditor.BorderStyle = EditBorderStyle.None;
            SyntaxEditor.Gutter.PenColor = System.Drawing.Color.LightGray;
            BorderStyle = System.Windows.Forms.BorderStyle.None;
            Visible = true;
        }

        void ICodeEditor.Focus()
            => SyntaxEditor.Focus();

        /// <summary>
        /// Undo and redo go through the text source's history, not the selection.
        /// </summary>
        public bool CanRedo() => SyntaxEditor.Source.CanRedo();

        public bool CanUndo() => SyntaxEditor.Source.CanUndo();

        public void SubscribeToSelectionChanged(EventHandler handler)
        {
            SyntaxEditor.Selection.SelectionChanged += handler;
        }

        public void SubscribeToTextChanged(EventHandler handler)
        {
            ((SyntaxEdit)SyntaxEditor).TextChanged += handler;
        }

        public void Copy()
        {
            SyntaxEditor.Selection.Copy();
        }

        public void Cut()
        {
            SyntaxEditor.Selection.Cut();
        }

        public void Paste()
        {
            SyntaxEditor.Selection.Paste();
        }

        public bool CanPaste()
        {
            return SyntaxEditor.Selection.CanPaste();
        }

        public void Redo()
        {
            SyntaxEditor.Source.Redo();
        }

        public void Undo()
        {
            SyntaxEditor.Source.Undo();
        }

        public bool CanCopy()
        {
            return SyntaxEditor.Selection.CanCopy();
        }

        public bool CanCut()
        {
            return SyntaxEditor.Selection.CanCut();
        }

        /// <summary>
        /// Exposes the editor through its interface, so the forwarding members do not depend on the
        /// concrete class.
        /// </summary>
        internal ISyntaxEdit SyntaxEditor
        {
            get { return _syntaxEditor; }
        }

        public string SelectedText
        {
            get
            {
                return SyntaxEditor.Selection.SelectedText;
            }
            set
            {
                // Assigning replaces the current selection with the given text.
                SyntaxEditor.Selection.SelectedText = value;
            }
        }
    }
}
