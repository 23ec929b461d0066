/*
 * Hosts a script text editor for a section report, with combo boxes that jump to report or section
 * event handlers. Setting Report loads the report's script, picks the C# or VB.NET parser from the
 * report's language, and fills the object list with "ActiveReport" plus each section name. Picking
 * an object fills the event list, and picking an event navigates to the composed handler name.
 * User edits go back into the report's Script property inside a designer transaction, and parser
 * reparses are turned into Exception lists for the designer service. The
 * _isScriptChangedFromOutside flag is set around every programmatic text change so that
 * seScript_TextChanged does not write those changes back to the report.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Editor;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.Editor;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using VelneNo.Common;
using VelneNo.Syntax;
using VelneNo.Syntax.Parsers;
using SyntaxNode = GrapeCity.ActiveReports.Design.Win.Internal.SyntaxNode;
using SyntaxParser = GrapeCity.ActiveReports.Design.Win.Internal.SyntaxParser;


namespace GrapeCity.ActiveReports.Design.ArDesigner.Editor
{
    internal partial class ScriptEditor : UserControl, IColorableControl
    {
        /// <summary>
        /// Object names always placed at the top of cmbObject; entry 0 is the name
        /// cmbObject_SelectedIndexChanged compares against to choose the report event list.
        /// </summary>
        private static readonly string[] DEFAULT_OBJECTS = { "ActiveReport" };

        /// <summary>
        /// Events offered in cmbEvent when the "ActiveReport" object is selected.
        /// </summary>
        private static readonly string[] REPORT_EVENTS = { "ReportStart", "ReportEnd", "PageStart", "PageEnd", "DataInitialize", "FetchData", "NoData" };

        /// <summary>
        /// Events offered in cmbEvent for any selected section name.
        /// </summary>
        private static readonly string[] SECTION_EVENTS = { "Format", "BeforePrint", "AfterPrint" };

        public ScriptEditor()
        {
            // Starts with the flag set, so text changes during construction are not written back;
            // it stays set until Report or Script is assigned.
            this._isScriptChangedFromOutside = true;

            // Force localization of StringConst strings.
            StringConsts.Localize(System.Threading.Thread.CurrentThread.CurrentUICulture);
            
            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;
            LocalizeComponent();
            // Builds the parser for the field's initial language; the parser is also the editor's
            // lexer, and ScriptParser casts it back to IReportScriptParser.
            this.seScript.Lexer = CreateSyntaxParser(this._scriptLanguage);
            this.tsScript.Text = string.Empty;
            // The strip is left empty; it exists only so its Opening event can show the designer's
            // script editor menu instead.
            ContextMenuStrip contextMenu = new ContextMenuStrip();
            this.seScript.ContextMenuStrip = contextMenu;
            contextMenu.Opening += new CancelEventHandler(this.ContextMenuStrip_Opening);
        }

        private void LocalizeComponent()
        {
            lblObject.Text = Dialogs.Resources.lblObject_Text;
            lblEvent.Text = Dialogs.Resources.lblEvent_Text;
        }

        /// <summary>
        /// Opens the script editor context menu.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">Provides data for the Cancelable event.</param>
        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Without a report there is no site to ask for the menu service, so nothing is shown.
            if (this._report == null)
            {
                return;
            }
            // Resolves the menu service through the report's site on every opening and shows the
            // designer's script editor menu at the current mouse position.
            IMenuCommandService iMenuCommandService = (IMenuCommandService)((IComponent)this._report).Site.GetService(typeof(IMenuCommandService));
            iMenuCommandService.ShowContextMenu(ARMenuCommands.SelectedScriptEditorMenu, Cursor.Position.X, Cursor.Position.Y);
        }

        public IEnumerable<ColorableElement> GetElements()
        {
            if (seScript == null)
            {
                return Enumerable.Empty<ColorableElement>();
            }
            // Each call also removes the editor border, so applying a theme leaves the editor
            // borderless.
            seScript.BorderStyle = EditBorderStyle.None;
            return new[]
            {
                new ColorableElement()
                {
                    ControlType = ControlType.Label,
                    ElementType = ElementType.Foreground,
                    ApplyColor = (color) =>
                    {
                        lblObject.ForeColor = lblEvent.ForeColor = color;
                    }
                },
                new ColorableElement()
                {
                    ControlType = ControlType.ComboBox,
                    ElementType = ElementType.Background,
                    ApplyColor = (color) =>
                    {
                        cmbObject.BackColor = cmbEvent.BackColor = color;
                    }
                },
                new ColorableElement()
                {
                    ControlType = ControlType.ComboBox,
                    ElementType = ElementType.Foreground,
                    ApplyColor = (color) =>
                    {
                        cmbObject.ForeColor = cmbEvent.ForeColor = color;
                    }
                },
                new ColorableElement()
                {
                    ControlType = ControlType.TextEdit,
                    ElementType = ElementType.Background,
                    ApplyColor = (color) =>
                    {
                        // The control background and the gutter share the text editor background
                        // color.
                        seScript.Gutter.BrushColor = BackColor = color;
                    }
                },
                new ColorableElement()
                {
                    ControlType = ControlType.TextEdit,
                    ElementType = ElementType.Foreground,
                    ApplyColor = (color) =>
                    {
                        seScript.Gutter.LineNumbersForeColor = color;
                    }
                }
            };
        }

        /// <summary>
        /// No nested themable controls are reported, so theming stops at this control.
        /// </summary>
        public IEnumerable<IColorableControl> GetChildControls()
        {
            return Enumerable.Empty<IColorableControl>();
        }

        internal IReportScriptParser ScriptParser
        {
            // Only valid while the lexer is a parser made by CreateSyntaxParser, which is the case
            // after construction and after every language change.
            get { return (IReportScriptParser)this.seScript.Lexer; }
        }

        #region Private properties

        /// <summary>
        /// Mapped exception handler in the designer host.
        /// </summary>
        /// <value>The exception handler.</value>
        private IARDesignerService EUDService
        {
            get
            {
                // Resolved once and cached; this requires _report to be set and sited, otherwise
                // the cast on the report's Site fails.
                if (this._endUserDesignerService == null)
                {
                    this._endUserDesignerService = ((IComponent)this._report).Site.GetService(typeof(IARDesignerService)) as IARDesignerService;
                }
                return this._endUserDesignerService;
            }
        }

        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        internal ReportDesignerMain ReportDesignerMain
        {
            set
            {
                this._reportDesignerMain = value;
            }
        }

        #endregion

        #region Internal properties
        [DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        internal GrapeCity.ActiveReports.SectionReport Report
        {
            set
            {
                // Set before loading so the text replacement below is not written back to the
                // report as a user edit.
                this._isScriptChangedFromOutside = true;
                if (value == null)
                {
                    this.ClearContent();
                }
                else 
                {
                    this.UpdateContent(value);
                }
                // Assigned after UpdateContent, so the language change inside UpdateContent still
                // sees the previous report when it refreshes parser objects.
                this._report = value;

                // Refreshes again so the parser knows the newly assigned report, or is cleared
                // when value is null.
                this.ScriptParser.RefreshReportObjects(this._report);
                _isScriptChangedFromOutside = false;
            }
        }

        [DefaultValue(ScriptEditorLanguage.CSharp)]
        [Description("Get or set script language")]
        internal ScriptEditorLanguage ScriptLanguage
        {
            get
            {
                return this._scriptLanguage;
            }
            set
            {
                // Clears the parser's report objects first and refills them afterwards, so a new
                // parser or an unchanged one both end up knowing the current report.
                ScriptParser.RefreshReportObjects(null);
                if (value != this._scriptLanguage)
                {
                    // A new parser replaces the lexer only when the language actually changes;
                    // assigning the same value just refreshes report objects.
                    this.seScript.Lexer = this.CreateSyntaxParser(value);
                    this._scriptLanguage = value;
                }
                ScriptParser.RefreshReportObjects(this._report);
            }
        }

        [DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        internal string Script
        {
            get
            {
                return this.tsScript.Text;
            }
            set
            {
                // Null is rejected; use an empty string to clear the script.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Programmatic assignment is bracketed by the flag so seScript_TextChanged ignores
                // it, then the lexer is updated to reparse the new text.
                this._isScriptChangedFromOutside = true;
                this.tsScript.Text = ScriptFixer.FixScript(value);
                this.tsScript.Lexer.Update();
                this._isScriptChangedFromOutside = false;
            }
        }

        [DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        internal Point EditorPosition
        {
            set
            {
                this.tsScript.Position = value;
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Composes the handler name as object, underscore, event; for example "Detail" and
        /// "Format" give "Detail_Format", which is passed to the single-argument overload.
        /// </summary>
        public void Navigate(string objectName, string eventName)
        {
            string composedEventName = string.Format("{0}_{1}", objectName, eventName);
            Navigate(composedEventName);
        }

        public bool CanCopy()
        {
            // Copy needs both an existing selection and a non-empty one; the same rule applies to
            // CanCut.
            if (this.seScript.Selection != null)
            {
                if (this.seScript.Selection.SelectionLength != 0)
                {
                    return this.seScript.Selection.CanCopy();
                }
            }
            return false;
        }

        public bool CanCut()
        {
            if (this.seScript.Selection != null)
            {
                if (this.seScript.Selection.SelectionLength != 0)
                {
                    return this.seScript.Selection.CanCut();
                }
            }
            return false;
        }

        public bool CanPaste()
        {
            // Reports true when there is no selection object at all, otherwise defers to the
            // selection.
            return (this.seScript.Selection == null) || this.seScript.Selection.CanPaste();
        }

        public bool CanDelete()
        {
            return (this.seScript.Selection != null) && (this.seScript.Selection.SelectionLength != 0);
        }

        public void CutSelected()
        {
            if (this.CanCut())
            {
                this.seScript.Selection.Cut();
            }
        }
        public void CopySelected()
        {
            if (this.CanCopy())
            {
                this.seScript.Selection.Copy();
            }
        }
        public void Paste()
        {
            this.seScript.Selection.Paste();
        }
        public void DeleteSelected()
        {
            if (this.CanDelete())
            {
                this.seScript.Selection.Delete();
            }
        }

        public bool CanIndent()
        {
            // Indent and outdent are always allowed, so Indent and Outdent act on the selection
            // unconditionally.
            return true;
        }

        public bool CanOutdent()
        {
            return true;
        }

        public void Indent()
        {
            if (this.CanIndent())
            {
                this.seScript.Selection.Indent();
            }
        }

        public void Outdent()
        {
            if (this.CanOutdent())
            {
                this.seScript.Selection.UnIndent();
            }
        }

        public void SelectAll()
        {
            // Select all, undo and redo act without availability checks; callers can query CanUndo
            // and CanRedo first.
            this.seScript.Selection.SelectAll();
        }

        public bool CanUndo()
        {
            // Undo history belongs to tsScript, so programmatic assignments through Script are
            // part of it as well.
            return this.tsScript.CanUndo();
        }

        public bool CanRedo()
        {
            return this.tsScript.CanRedo();
        }

        public void Undo()
        {
            this.tsScript.Undo();
        }

        public void Redo()
        {
            this.tsScript.Redo();
        }
        #endregion

        #region Private methods

        private SnippetParser CreateSyntaxParser(ScriptEditorLanguage language)
        {
            NetSyntaxParser syntaxParser;
            // Only C# and VB.NET are supported; any other value throws.
            switch (language)
            {
                case ScriptEditorLanguage.CSharp:
                    syntaxParser = new CsSnippetParser();
                    break;
                case ScriptEditorLanguage.VbNet:
                    syntaxParser = new VbSnippetParser();
                    break;
                default:
                    throw new InvalidOperationException("Don't know which parser use for language " + _scriptLanguage.ToString());
            }

            // Enables outlining, smart indent, code completion, syntax error reporting, auto
            // complete and case and space formatting for both languages.
            syntaxParser.Options = SyntaxOptions.Outline
                                 | SyntaxOptions.SmartIndent
                                 | SyntaxOptions.CodeCompletion
                                 | SyntaxOptions.SyntaxErrors
                                 | SyntaxOptions.AutoComplete
                                 | SyntaxOptions.FormatCase
                                 | SyntaxOptions.FormatSpaces;

            // Each parser reports its reparses here, which is how syntax errors reach the designer
            // service.
            syntaxParser.TextReparsed += parser_TextReparsed;

            return syntaxParser;
        }

        private void parser_TextReparsed(object sender, EventArgs e)
        {
            NetSyntaxParser syntaxParser = (NetSyntaxParser)sender;
            // Uses the cached field rather than EUDService, so errors are reported only after the
            // service has been resolved once, for example by a user edit.
            if (this._endUserDesignerService == null)
            {
                return;
            }
            List<Exception> list = new List<Exception>();
            // Errors are gathered from the whole tree on every reparse and sent as one array, so
            // an empty array tells the service there are no errors.
            CollectErrors(syntaxParser.SyntaxTree.Root, list);
            this._endUserDesignerService.OnScriptErrorsChanged(list.ToArray());
        }

        /// <summary>
        /// Depth-first walk that appends one Exception per parse error of each node, parent errors
        /// before those of its children.
        /// </summary>
        private static void CollectErrors(SyntaxNode syntaxNode, List<Exception> list)
        {
            if (syntaxNode == null)
            {
                return;
            }

            if (syntaxNode.HasErrors)
            {
                list.AddRange(Array.ConvertAll(syntaxNode.Errors, (parseError) =>
                {
                    var message = string.Format(CommonResources.ScriptEditor_ExceptionMessage, 
                        parseError.Position.Y + 1, parseError.Name, parseError.Description);
                    var exception = new Exception(message)
                    {
                        Source = "Script:" + (parseError.Position.Y + 1),                        
                    };
                    // Keeps the raw position in Data under "pos" so consumers can move the caret
                    // to the error.
                    exception.Data.Add("pos", parseError.Position);
                    return exception;
                }));
            }

            if (syntaxNode.HasChildren)
            {
                foreach (SyntaxNode parseNode in syntaxNode.Childs)
                {
                    CollectErrors(parseNode, list);
                }
            }
        }

        private void UpdateContent(GrapeCity.ActiveReports.SectionReport report)
        {
            // Text is assigned directly here; callers set _isScriptChangedFromOutside beforehand
            // so this assignment is not written back.
            tsScript.Text = ScriptFixer.FixScript(report.Script);
            SetScriptLanguage(report.ScriptLanguage);
            // Appends to cmbObject without clearing it; callers clear the combo boxes first when
            // reloading.
            SetElementsValues(report.Sections);
            ScriptParser.RefreshReportObjects(report);

        }

        private void ClearControlElements()
        {
            cmbObject.Items.Clear();
            cmbEvent.Items.Clear();
        }

        private void ClearContent()
        {
            tsScript.Text = String.Empty;
            ClearControlElements();
        }

        private void SetElementsValues(SectionCollection sections)
        {
            // The default objects go first, then sections in collection order, for example
            // "ActiveReport", "PageHeader", "Detail".
            cmbObject.Items.AddRange(ScriptEditor.DEFAULT_OBJECTS);
            foreach (GrapeCity.ActiveReports.SectionReportModel.Section section in sections)
            {
                cmbObject.Items.Add(section.Name);
            }
        }

        private void SetScriptLanguage(string scriptLanguage)
        {
            // "VB.NET" and "VBScript" map to VB.NET; any other text, null included, maps to C#.
            // Assigning through the property also swaps the parser when needed.
            ScriptLanguage = ("VB.NET".Equals(scriptLanguage) || "VBScript".Equals(scriptLanguage)) ? ScriptEditorLanguage.VbNet : ScriptEditorLanguage.CSharp;
        }

        /// <summary>
        /// See base class documentation.
        /// </summary>
        /// <param name="disposing"></param>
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
        /// Breadth-first search by level: each call scans one level for a node matching both name
        /// and type, collects all their children, and recurses on that next level, so the
        /// shallowest match wins; null when no level has one.
        /// </summary>
        private static SyntaxNode FindFirstNode(IEnumerable<SyntaxNode> nodes, string name, int nodeType)
        {
            List<SyntaxNode> unprocessedNodes = new List<SyntaxNode>();
            foreach (SyntaxNode currentNode in nodes)
            {
                if (currentNode.Name.Equals(name))
                {
                    if (currentNode.NodeType == nodeType)
                    {
                        return currentNode;
                    }
                }

                // Children are queued even when the name matches but the type does not, so nested
                // matches are still found.
                if (currentNode.HasChildren)
                {
                    unprocessedNodes.AddRange(currentNode.Childs);
                }
            }
            if (unprocessedNodes.Count == 0)
            {
                return null;
            }
            // Recursion depth equals the depth of the tree being searched.
            return FindFirstNode(unprocessedNodes, name, nodeType);
        }

        private static SyntaxNode FindFirstNode(SyntaxNode parentNode, string name, int nodeType)
        {
            // The parent itself is never tested; only its descendants are searched.
            return parentNode.HasChildren ? FindFirstNode(parentNode.Childs, name, nodeType) : null;
        }

        private SyntaxNode FindEventHandlerNode(string eventHandlerName)
        {
            // Searches the current parse tree below the root for a node with the handler name and
            // node type 17.
            return FindFirstNode(((SyntaxParser)this.seScript.Lexer).SyntaxTree.Root, eventHandlerName, 17);
        }
        
        internal string CreateEventHandler(string eventName)
        {
            /* The function bodies for report events
             * (ReportStart, ReportEnd, DataInitialize, FetchData, NoData) 
             * in C# are going to create skeleton like this:

                public void ReportStart()
                {
                }

                public void ReportEnd()
                {
                }

                public void DataInitialize()
                {
                }

                public bool FetchData(bool eof)
                {
                    return eof;
                }

                public void NoData()
                {
                }

             * The methods for Section (CSharpDetail_Format, BeforePrint, AfterPrint) 
             * will look like this:

                public void CSharpDetail_Format()
                {
                }

                public void CSharpDetail_BeforePrint()
                {
                }

                public void CSharpDetail_AfterPrint()
                {
                }

            * Similar stubs, but with VB.NET syntax, are going to be generated when "Language" property is "VB.NET".
            */
            bool isFetchData = IsFetchDataMethod(eventName);
            // Joins declaration, body and a blank line; for C# and "Detail_Format" this gives
            // "public void Detail_Format()", "{", a tab-only line, "}" and then blank lines.
            return new StringBuilder()
                .AppendLine(CreateMethodDeclaration(eventName, isFetchData))
                .AppendLine(CreateMethodBody(eventName, isFetchData))
                .AppendLine()
                .ToString();
        }

        private string CreateMethodBody(string eventName, bool isFetchData)
        {
            var scriptBuilder = new StringWriter();
            switch (_scriptLanguage)
            {
                case ScriptEditorLanguage.CSharp:
                {
                    scriptBuilder.WriteLine("{");
                    // The body line holds "return eof;" for FetchData handlers and is just a tab
                    // otherwise.
                    scriptBuilder.WriteLine("\t" + (isFetchData ? "return eof;" : string.Empty));
                    scriptBuilder.WriteLine("}");
                    break;
                }
                case ScriptEditorLanguage.VbNet:
                {
                    // VB.NET returns by assigning the function name, for example
                    // "ActiveReport_FetchData = EOF", followed by "End Function"; other handlers
                    // get an empty line and "End Sub".
                    scriptBuilder.WriteLine("\t"   + (isFetchData ? eventName + " = EOF" : string.Empty));
                    scriptBuilder.WriteLine("End " + (isFetchData ? "Function" : "Sub"));
                    break;
                }
                default:
                    throw new InvalidOperationException("Don't know how to create body for language " + _scriptLanguage.ToString());
            }
            return scriptBuilder.ToString();
        }

        private static bool IsFetchDataMethod(string eventName)
        {
            // Matches by suffix, so both "FetchData" and "ActiveReport_FetchData" get the boolean
            // signature.
            return eventName.EndsWith("FetchData");
        }

        private string CreateMethodDeclaration(string eventName, bool isFetchMethod)
        {
            switch (_scriptLanguage)
            {
                case ScriptEditorLanguage.CSharp:
                {
                    // FetchData becomes "public bool FetchData(bool eof)"; every other event
                    // becomes a void method without parameters.
                    return string.Format("public {0} {1}({2})",
                        isFetchMethod ? "bool" : "void",
                        eventName,
                        isFetchMethod ? "bool eof" : string.Empty);
                }
                case ScriptEditorLanguage.VbNet:
                {
                    // VB.NET FetchData becomes a Function taking and returning a Boolean; other
                    // events become a Sub with no parameter list.
                    return string.Format("{0} {1}{2}",
                        isFetchMethod ? "Function" : "Sub",
                        eventName,
                        isFetchMethod ? "(ByVal EOF as Boolean) as Boolean" : string.Empty);
                }
                default:
                    throw new InvalidOperationException("Don't know how to create method declaration for language " + _scriptLanguage.ToString());
            }
        }

        #endregion private methods

        #region Public methods

        public void SetComboBoxesVisibility(bool visibility)
        {
            this.cmbEvent.Visible = visibility;
            this.cmbObject.Visible = visibility;
            this.lblObject.Visible = visibility;
            this.lblEvent.Visible = visibility;
            // Without the combo boxes and labels the editor fills the whole control; with them,
            // its layout is left to its own settings.
            this.seScript.Dock = visibility ? DockStyle.None : DockStyle.Fill;
        }

        #endregion Public methods


        #region Event Handlers

        private void cmbObject_SelectedIndexChanged(object sender, EventArgs e)
        {
            string selectedObject = (string)this.cmbObject.SelectedItem;
            if (selectedObject != null)
            {
                cmbEvent.Items.Clear();
                // Only the "ActiveReport" entry gets report events; any other item is treated as a
                // section name.
                if (ScriptEditor.DEFAULT_OBJECTS[0].Equals(selectedObject))
                {
                    this.cmbEvent.Items.AddRange(ScriptEditor.REPORT_EVENTS);
                }
                else
                {
                    this.cmbEvent.Items.AddRange(ScriptEditor.SECTION_EVENTS);
                }
                // Clears the event choice so the user must pick an event before navigation occurs.
                this.cmbEvent.SelectedIndex = -1;
            }
        }

        private void cmbEvent_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Either selected item may be null here, in which case the composed name has an empty
            // part.
            this.Navigate((string)this.cmbObject.SelectedItem, (string)this.cmbEvent.SelectedItem);
        }

        private void seScript_TextChanged(object sender, EventArgs e)
        {
            // Programmatic changes and edits made with no report loaded are not written back.
            if (_isScriptChangedFromOutside || this._report == null)
            {
                return;
            }

            // The designer service is told the old and new script text before the report property
            // changes.
            if (EUDService != null)
            {
                EUDService.OnScriptChanged(this._report.Script, this.tsScript.Text);
            }

            DesignerTransaction designerTransaction = null;
            try
            {
                // A transaction is opened only when a designer host is available, grouping the
                // position and script changes into one undo unit.
                if (this._reportDesignerMain != null && this._reportDesignerMain.DesignerHost != null)
                {
                    designerTransaction = this._reportDesignerMain.DesignerHost.CreateTransaction("ScriptEditing");
                }
                if (designerTransaction != null)
                {
                    // The caret position is stored before the script change for undo and after it
                    // for redo, so undoing or redoing puts the caret back where the edit happened.
                    PropertyDescriptor designPosForUndo = TypeDescriptor.GetProperties(this._report)["ScriptEditorPositionForUndo"];
                    if (designPosForUndo != null)
                    {
                        designPosForUndo.SetValue(this._report, this.tsScript.Position);
                    }
                }
                // Setting through the property descriptor rather than directly lets the designer
                // record the change.
                PropertyDescriptor prop = TypeDescriptor.GetProperties(this._report)["Script"];
                if (prop != null)
                {
                    prop.SetValue(this._report, this.tsScript.Text);
                }

                if (designerTransaction != null)
                {
                    // Recorded after the Script change so redo restores the position after the
                    // edit.
                    PropertyDescriptor designPosForRedo = TypeDescriptor.GetProperties(this._report)["ScriptEditorPositionForRedo"];
                    if (designPosForRedo != null)
                    {
                        designPosForRedo.SetValue(this._report, this.tsScript.Position);
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the error is shown and the editor text is reverted to the report's
                // stored script.
                this._reportDesignerMain.UISerivce.ShowError(ex);

                // The revert is bracketed by the flag so restoring the text does not fire another
                // write-back.
                bool savedIsScriptChangedFromOutside = _isScriptChangedFromOutside;
                this._isScriptChangedFromOutside = true;
                this.tsScript.Text = ScriptFixer.FixScript(this._report.Script);
                this._isScriptChangedFromOutside = savedIsScriptChangedFromOutside;
            }
            finally
            {
                // The transaction is committed even after a failure, closing the undo unit.
                if (designerTransaction != null)
                {
                    designerTransaction.Commit();
                }
            }
        }

        private void OnEnter(object sender, EventArgs e)
        {
            if (this._report != null)
            {
                // Cleared first because UpdateContent only appends objects; without this, each
                // focus entry would duplicate the combo box items.
                ClearControlElements();
                bool savedIsScriptChangedFromOutside = _isScriptChangedFromOutside;
                this._isScriptChangedFromOutside = true;
                UpdateContent(this._report);
                this._isScriptChangedFromOutside = savedIsScriptChangedFromOutside;
                // After reloading from the report the editor is marked unmodified and repainted.
                this.seScript.Modified = false;
                this.seScript.Refresh();
            }
        }

        private void OnLeave(object sender, EventArgs e)
        {
            // An open search dialog is closed when focus leaves the control.
            if (this.seScript.SearchDialog.Visible)
            {
                this.seScript.SearchDialog.Close();
            }
        }

        #endregion Event Handlers

        #region Internal Tests Debugging METHODS

        public void SetPosition(Point pos)
        {
            seScript.Position = pos;
        }

        internal VelneNo.Editor.SyntaxEdit EditControl
        {
            get { return seScript; }
        }

        internal void FOR_TESTS_ONLY_SetScript(string value)
        {
            this.seScript.Text = value;
        }

        private static object[] ToArray(ComboBox.ObjectCollection items)
        {
            // Copies the combo items into a new array, so callers get a snapshot rather than the
            // live collection.
            var values = new object[items.Count]; 
            items.CopyTo(values, 0);
            return values;
        }

        internal object[] FOR_TESTS_ONLY_GetCmbObjectValues()
        {
            return ToArray(this.cmbObject.Items);
        }

        internal object[] FOR_TESTS_ONLY_GetCmbEventsValues()
        {
            return ToArray(this.cmbEvent.Items);
        }

        internal void CodeCompletionTest(int completionType, Point start, Point end, bool needReparse)
        {
            // The integer is cast straight to CodeCompletionType and sent as a single completion
            // request to the editor.
            var codeTran = new CodeCompletionRequest()
            {
                CompletionType = (CodeCompletionType) completionType,
                StartPosition = start,
                EndPosition = end,
                NeedReparse = needReparse
            };

            this.EditControl.CodeCompletion(codeTran);
        }

        #endregion Internal Tests Debugging METHODS
    }

   
}
