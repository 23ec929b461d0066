/*
 * Hosts a script editing panel for a section report: a syntax-highlighting edit control bound to a
 * text source, plus object and event drop-downs that jump to or generate event handler stubs.
 * Assigning Report loads the report's script, picks a C# or VB.NET parser from the report's
 * language string, and fills the object list with the report entry and each section name. The
 * parser's reparse event sends syntax errors to the designer service. User edits flow from the
 * text-changed handler back into the report's Script property inside a designer transaction. The
 * _isScriptChangedFromOutside flag suppresses that write-back whenever this code replaces the text
 * itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.Editor;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using VelneNo.Editor.TextSource;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Editor
{
    internal class ScriptEditor : UserControl, IColorableControl
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Filled lazily by EUDService; parser_TextReparsed reads this field directly, so syntax
        /// errors are reported only after EUDService has resolved the service at least once.
        /// </summary>
        IARDesignerService _endUserDesignerService;

        private SectionReport _report;
        private ReportDesignerMain _reportDesignerMain;
        private ScriptEditorLanguage _scriptLanguage;

        private VelneNo.Editor.SyntaxEdit seScript;
        private Label lblObject;
        private ComboBox cmbObject;
        private Label lblEvent;
        private ComboBox cmbEvent;
        private GrapeCity.ActiveReports.Design.Win.Internal.EditorTextSource tsScript;
        private TableLayoutPanel tableLayoutPanel1;

        /// <summary>
        /// Applied to every parser CreateSyntaxParser builds, so switching language keeps
        /// outlining, smart indent, completion, error marking and case/space formatting the same.
        /// </summary>
        private const VelneNo.Syntax.SyntaxOptions PARSER_OPTIONS = VelneNo.Syntax.SyntaxOptions.Outline |
                                                     VelneNo.Syntax.SyntaxOptions.SmartIndent |
                                                     VelneNo.Syntax.SyntaxOptions.CodeCompletion |
                                                     VelneNo.Syntax.SyntaxOptions.SyntaxErrors |
                                                     VelneNo.Syntax.SyntaxOptions.AutoComplete |
                                                     VelneNo.Syntax.SyntaxOptions.FormatCase |
                                                     VelneNo.Syntax.SyntaxOptions.FormatSpaces;

        /// <summary>
        /// Starts true so text assigned during construction is never written back into a report;
        /// code that replaces the text raises it around the change and then resets or restores it.
        /// </summary>
        private bool _isScriptChangedFromOutside = true;
        private bool _isDirtry = false;

        /// <summary>
        /// The single entry is compared in cmbObject_SelectedIndexChanged to choose REPORT_EVENTS;
        /// every other object, which is a section name, gets SECTION_EVENTS.
        /// </summary>
        internal static readonly string[] DEFAULT_OBJECTS = new string[] { "ActiveReport" };
        internal static readonly string[] REPORT_EVENTS = new string[] { "ReportStart", "ReportEnd", "PageStart", "PageEnd", "DataInitialize", "FetchData", "NoData" };
        internal static readonly string[] SECTION_EVENTS = new string[] { "Format", "BeforePrint", "AfterPrint" };

        public ScriptEditor()
        {
            // Resources must be localized for the current UI culture before InitializeComponent
            // and LocalizeComponent read them.
            StringConsts.Localize(System.Threading.Thread.CurrentThread.CurrentUICulture);
            InitializeComponent();
            Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
            LocalizeComponent();
            // A parser exists from construction, so ScriptParser can be used before any report is
            // assigned.
            seScript.Lexer = CreateSyntaxParser(_scriptLanguage);
            tsScript.Text = string.Empty;
            // The strip stays empty; it exists only so its Opening event fires, and the handler
            // shows the designer's script editor menu instead.
            seScript.ContextMenuStrip = new ContextMenuStrip();
            seScript.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
        }

        private void LocalizeComponent()
        {
            lblObject.Text = Dialogs.Resources.lblObject_Text;
            lblEvent.Text = Dialogs.Resources.lblEvent_Text;
        }

        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Without a report there is no site from which to get the menu command service.
            if (_report == null)
            {
                return;
            }
            IMenuCommandService _service = (IMenuCommandService)((IComponent)_report).Site.GetService(typeof(IMenuCommandService));
            // Cursor.Position is in screen coordinates, so the menu appears where the mouse is.
            _service.ShowContextMenu(ARMenuCommands.SelectedScriptEditorMenu, Cursor.Position.X, Cursor.Position.Y);
        }

        #region IColorableControl

        /// <summary>
        /// Removes the edit control's border before handing out the color setters. Each element
        /// pairs a control kind and part with a lambda that paints both labels or both combo boxes
        /// at once. The gutter background color also becomes this control's BackColor, so the space
        /// around the editor matches. When the edit control does not exist, nothing is returned.
        /// </summary>
        public IEnumerable<ColorableElement> GetElements()
        {
            if (seScript == null)
                return Enumerable.Empty<ColorableElement>();
            seScript.BorderStyle = VelneNo.Common.EditBorderStyle.None;
            return new[]
            {
                new ColorableElement
                {
                    ControlType = ControlType.Label,
                    ElementType = ElementType.Text,
                    ApplyColor = (color) => lblObject.ForeColor = lblEvent.ForeColor = color
                },
                new ColorableElement
                {
                    ControlType = ControlType.ComboBox,
                    ElementType = ElementType.Background,
                    ApplyColor = (color) => cmbObject.BackColor = cmbEvent.BackColor = color
                },
                new ColorableElement
                {
                    ControlType = ControlType.ComboBox,
                    ElementType = ElementType.Text,
                    ApplyColor = (color) => cmbObject.ForeColor = cmbEvent.ForeColor = color
                },
                new ColorableElement
                {
                    ControlType = ControlType.ScriptEditorGutter,
                    ElementType = ElementType.Background,
                    ApplyColor = (color) => BackColor = seScript.Gutter.BrushColor = color
                },
                new ColorableElement
                {
                    ControlType = ControlType.ScriptEditorGutter,
                    ElementType = ElementType.Text,
                    ApplyColor = (color) => seScript.Gutter.LineNumbersForeColor = color
                },
            };
        }

        /// <summary>
        /// No child controls take part in theming; the edit control is colored through the elements
        /// above.
        /// </summary>
        public IEnumerable<IColorableControl> GetChildControls()
        {
            return Enumerable.Empty<IColorableControl>();
        }

        public Action<IColorableControl> ReApplyColors { get; set; }
        #endregion


        /// <summary>
        /// The cast succeeds only if the current lexer implements IReportScriptParser; otherwise it
        /// throws InvalidCastException.
        /// </summary>
        internal IReportScriptParser ScriptParser => (IReportScriptParser)(object)seScript.Lexer;


        /// <summary>
        /// Resolves the service from the report's site the first time it is read, so _report and
        /// its Site must be set. A null lookup result is retried on the next read.
        /// </summary>
        IARDesignerService EUDService
        {
            get
            {
                if (_endUserDesignerService == null)
                {
                    _endUserDesignerService = ((IComponent)_report).Site.GetService(typeof(IARDesignerService)) as IARDesignerService;
                }
                return _endUserDesignerService;
            }
        }


        internal ReportDesignerMain ReportDesignerMain
        {
            set { _reportDesignerMain = value; }
        }

        /// <summary>
        /// Loading sets the text, language and object list with the flag raised, so none of it is
        /// pushed back into the report. UpdateContent runs before _report is replaced, and the
        /// parser is refreshed again with the new report afterwards. Assigning null clears the text
        /// and both combo boxes. The flag ends false rather than being restored.
        /// </summary>
        internal SectionReport Report
        {
            set
            {
                _isScriptChangedFromOutside = true;
                if (value == null)
                {
                    ClearContent();
                }
                else
                {
                    UpdateContent(value);
                }
                _report = value;

                this.ScriptParser.RefreshReportObjects(_report);

                _isScriptChangedFromOutside = false;
            }
        }

        [
        DefaultValue(ScriptEditorLanguage.CSharp),
        Description("Get or set script language"),
        ]
        internal ScriptEditorLanguage ScriptLanguage
        {
            get
            {
                return _scriptLanguage;
            }
            // The parser is detached from report objects before the lexer may be replaced, then
            // re-attached to the current report. The lexer is rebuilt only when the language
            // actually changes; setting the same value just refreshes.
            set
            {
                this.ScriptParser.RefreshReportObjects(null);

                if (value != _scriptLanguage)
                {
                    seScript.Lexer = CreateSyntaxParser(value);
                    _scriptLanguage = value;
                }

                this.ScriptParser.RefreshReportObjects(_report);
            }
        }

        internal string Script
        {
            get
            {
                return tsScript.Text;
            }
            // Null is rejected. The text is normalized by ScriptFormatter.FixScript and reparsed
            // at once, and the raised flag keeps this assignment from being written back through
            // seScript_TextChanged.
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                _isScriptChangedFromOutside = true;
                tsScript.Text = ScriptFormatter.FixScript(value);
                tsScript.Lexer.Update();
                _isScriptChangedFromOutside = false;
            }
        }

        internal Point EditorPosition
        {
            set
            {
                tsScript.Position = value;
            }
        }

        /// <summary>
        /// First looks for a syntax tree node named exactly script. If none exists, it searches the
        /// text case-sensitively for the declaration CreateMethodDeclaration would produce, across
        /// the whole document including collapsed regions; a match moves position to it. If that
        /// also fails, a stub is appended. For either language the stub ends with the body line, a
        /// closing line and three line breaks, so if Lines counts a final empty line, Count - 5 is
        /// the indented body line at column 0.
        /// </summary>
        public void Navigate(string script)
        {
            SyntaxNode2 eventNode = FindEventHandlerNode(script);

            
            Point position = Point.Empty;
            if (eventNode == null)
            {
                var methodDeclaration = this.CreateMethodDeclaration(script, IsFetchDataMethod(script));
                int foundLength = 0;
                System.Text.RegularExpressions.Match match = null;
                if (!seScript.Find(methodDeclaration,
                    SearchOptions.CaseSensitive | SearchOptions.WholeWordsOnly | SearchOptions.EntireScope | SearchOptions.SearchHiddenText,
                    null, ref position, ref foundLength, ref match))
                {
                    tsScript.Text += this.CreateEventHandler(script);
                    position = new Point(0, tsScript.Lines.Count - 5);
                }
            }
            else
            {
                position = eventNode.Position;
                if (eventNode.HasAttributes)
                {
                    // The name positions come from language-specific attribute slots, because the
                    // VB and C# parsers store them at different indices.
                    Point nameStartPosition = eventNode.Attributes[_scriptLanguage == ScriptEditorLanguage.VbNet ? (int)AstAttributeName.NameStartPosition : (int)AstAttributeName.NameStartPositionCs].Position;
                    Point nameEndPosition = eventNode.Attributes[_scriptLanguage == ScriptEditorLanguage.VbNet ? (int)AstAttributeName.NameEndPosition : (int)AstAttributeName.NameEndPositionCs].Position;

                    // The caret goes to the midpoint of the handler's name. For a name from (10,3)
                    // to (24,3), X = (int)(34.5 / 2) = 17 and Y = (int)(6.5 / 2) = 3.
                    position.X = (int)((nameStartPosition.X + nameEndPosition.X + 0.5) / 2);
                    position.Y = (int)((nameStartPosition.Y + nameEndPosition.Y + 0.5) / 2);
                }
            }

            // Setting the position alone does not move the visible caret; UpdateCaret and Refresh
            // make the jump show.
            seScript.Position = position;
            seScript.UpdateCaret();
            seScript.Refresh();
        }

        public void Navigate(string objectName, string eventName)
        {
            // Builds the same Object_Event name that the stubs use, for example ("Detail",
            // "Format") becomes "Detail_Format".
            string script = string.Format("{0}_{1}", objectName, eventName);
            Navigate(script);
        }


        public bool CanCopy()
        {
            // Copy and cut need a selection object with a non-empty range that also permits the
            // operation.
            return seScript.Selection != null && seScript.Selection.SelectionLength != 0 && seScript.Selection.CanCopy();
        }

        public bool CanCut()
        {
            return seScript.Selection != null && seScript.Selection.SelectionLength != 0 && seScript.Selection.CanCut();
        }

        public bool CanPaste()
        {
            // Paste is allowed when there is no selection object or when the selection permits it.
            return seScript.Selection == null || seScript.Selection.CanPaste();
        }

        public bool CanDelete()
        {
            return seScript.Selection != null && seScript.Selection.SelectionLength != 0;
        }

        public void CutSelected()
        {
            if (CanCut())
            {
                seScript.Selection.Cut();
            }
        }

        public void CopySelected()
        {
            if (CanCopy())
            {
                seScript.Selection.Copy();
            }
        }

        public void Paste()
        {
            seScript.Selection.Paste();
        }

        public void DeleteSelected()
        {
            if (CanDelete())
            {
                seScript.Selection.Delete();
            }
        }

        public bool CanIndent()
        {
            // Indent and outdent are always enabled, whether or not text is selected.
            return true;
        }

        public bool CanOutdent()
        {
            return true;
        }

        public void Indent()
        {
            if (CanIndent())
            {
                seScript.Selection.Indent();
            }
        }

        public void Outdent()
        {
            if (CanOutdent())
            {
                seScript.Selection.UnIndent();
            }
        }

        public void SelectAll()
        {
            seScript.Selection.SelectAll();
        }


        public bool CanUndo()
        {
            // Undo and redo use the text source's history rather than the edit control's.
            return tsScript.CanUndo();
        }

        public bool CanRedo()
        {
            return tsScript.CanRedo();
        }

        public void Undo()
        {
            tsScript.Undo();
        }

        public void Redo()
        {
            tsScript.Redo();
        }

        /// <summary>
        /// Each new parser gets PARSER_OPTIONS and a TextReparsed subscription, so every reparse
        /// refreshes the error list. Any language other than CSharp or VbNet throws.
        /// </summary>
        private SyntaxParserBase CreateSyntaxParser(ScriptEditorLanguage scriptLanguage)
        {
            VelneNo.Syntax.Parsers.NetSyntaxParser result;
            switch (scriptLanguage)
            {
                case ScriptEditorLanguage.CSharp:
                    result = new CsSnippetParser();
                    break;
                case ScriptEditorLanguage.VbNet:
                    result = new VbSnippetParser();
                    break;
                default:
                    throw new InvalidOperationException("Don't know which parser use for language " + _scriptLanguage.ToString());
            }

            result.Options = PARSER_OPTIONS;
            result.TextReparsed += parser_TextReparsed;

            return result;
        }

        /// <summary>
        /// After a reparse, walks the whole tree and hands the full error array to the designer
        /// service. The array may be empty, which replaces any previous errors. Nothing is sent
        /// while the service has not been resolved.
        /// </summary>
        private void parser_TextReparsed(object sender, EventArgs e)
        {
            VelneNo.Syntax.Parsers.NetSyntaxParser parser = (VelneNo.Syntax.Parsers.NetSyntaxParser)sender;
            if (_endUserDesignerService != null)
            {
                List<Exception> errorList = new List<Exception>();
                CollectErrors(parser.SyntaxTree.Root, errorList);
                _endUserDesignerService.OnScriptErrorsChanged(errorList.ToArray());
            }
        }

        /// <summary>
        /// Depth-first, with each node's own errors before its children's. Messages and Source use
        /// one-based lines: an error at Y = 4 gets Source "Script:5". The raw position is kept in
        /// Data["pos"].
        /// </summary>
        private static void CollectErrors(SyntaxNode2 node, List<Exception> errors)
        {
            if (node == null)
            {
                return;
            }
            if (node.HasErrors)
            {
                errors.AddRange(
                    Array.ConvertAll(node.Errors,
                    (SyntaxError e) => new Exception(
                        string.Format(CommonResources.ScriptEditor_ExceptionMessage, e.Position.Y + 1, e.Name, e.Description))
                    {
                        Source = "Script:" + (e.Position.Y + 1).ToString(),
                        Data = { { "pos", e.Position } }
                    }));
            }
            if (node.HasChildren)
            {
                foreach (var child in node.Childs)
                {
                    CollectErrors(child, errors);
                }
            }
        }

        /// <summary>
        /// Order matters: the text is set first, then the language, which may swap the lexer, then
        /// the object list, and finally the parser is bound to the report. Object names are
        /// appended, not replaced; OnEnter clears the combo boxes before calling this.
        /// </summary>
        private void UpdateContent(SectionReport report)
        {
            tsScript.Text = ScriptFormatter.FixScript(report.Script);
            SetScriptLanguage(report.ScriptLanguage);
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
            tsScript.Text = string.Empty;
            ClearControlElements();
        }

        private void SetElementsValues(SectionCollection sections)
        {
            cmbObject.Items.AddRange(DEFAULT_OBJECTS);
            foreach (GrapeCity.ActiveReports.SectionReportModel.Section section in sections)
            {
                cmbObject.Items.Add(section.Name);
            }
        }

        private void SetScriptLanguage(string language)
        {
            // Only "VB.NET" and "VBScript" select VB; any other value, including null or an empty
            // string, selects C#.
            if ("VB.NET".Equals(language) || "VBScript".Equals(language))
            {
                ScriptLanguage = ScriptEditorLanguage.VbNet;
            }
            else
            {
                ScriptLanguage = ScriptEditorLanguage.CSharp;
            }
        }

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
        /// Breadth-first search. Every node of the current level is tested in order, and the first
        /// whose name matches exactly (ordinal, case-sensitive) and whose type matches is returned;
        /// children of non-matching nodes form the next level for the recursive call. The inner
        /// loop runs once per node. If root has children [A, B] and A has [C], the order tested is
        /// A, B, C. A level with no children ends the search with null.
        /// </summary>
        private static SyntaxNode2 FindFirstNode(IEnumerable<SyntaxNode2> collection, string name, int nodeType)
        {
            var queue = new List<SyntaxNode2>();
            foreach (var node in collection)
            {
                while (true)
                {
                    if (node.Name.Equals(name))
                    {
                        if (node.NodeType == nodeType)
                        {
                            return node;
                        }
                    }
                    if (!node.HasChildren)
                    {
                        break;
                    }
                    queue.AddRange(node.Childs);
                    break;
                }
            }
            if (queue.Count == 0)
            {
                return null;
            }
            return FindFirstNode(queue, name, nodeType);
        }

        /// <summary>
        /// The starting node itself is never tested, only its descendants.
        /// </summary>
        private static SyntaxNode2 FindFirstNode(SyntaxNode2 node, string name, int nodeType)
        {
            if (node.HasChildren)
            {
                return FindFirstNode((IEnumerable<SyntaxNode2>)node.Childs, name, nodeType);
            }
            return null;
        }

        private SyntaxNode2 FindEventHandlerNode(string name)
        {
            SyntaxNode2 result = null;
            result = FindFirstNode(
                ((SyntaxLexer)(object)seScript.Lexer).SyntaxTree.Root, name, 17);
            return result;
        }

        /// <summary>
        /// The result is the declaration, the body, and one trailing blank line. For example, C#
        /// "ActiveReport_ReportStart" becomes "public void ActiveReport_ReportStart()" followed by
        /// braces around an indented empty line.
        /// </summary>
        internal string CreateEventHandler(string name)
        {
            var isFetchDataMethod = IsFetchDataMethod(name);
            return new StringBuilder()
                .AppendLine(CreateMethodDeclaration(name, isFetchDataMethod))
                .AppendLine(CreateMethodBody(name, isFetchDataMethod))
                .AppendLine().ToString();
        }

        private string CreateMethodBody(string name, bool isFetchDataMethod)
        {
            var body = new StringBuilder();
            switch (_scriptLanguage)
            {
                case ScriptEditorLanguage.CSharp:
                    {
                        body.AppendLine("{");
                        // A FetchData handler must return a value, so its body returns the eof
                        // parameter unchanged.
                        body.AppendLine("\t" + (isFetchDataMethod ? "return eof;" : string.Empty));
                        body.AppendLine("}");
                        break;
                    }
                case ScriptEditorLanguage.VbNet:
                    {
                        // In VB the FetchData function returns by assigning to its own name, for
                        // example "ActiveReport_FetchData = EOF", followed by "End Function".
                        body.AppendLine("\t" + (isFetchDataMethod ? (name + " = EOF") : string.Empty));
                        body.AppendLine("End " + (isFetchDataMethod ? "Function" : "Sub"));
                        break;
                    }
                default:
                    throw new InvalidOperationException("Don't know how to create body for language " + _scriptLanguage.ToString());
            }
            return body.ToString();
        }

        private static bool IsFetchDataMethod(string name)
        {
            // The check is a case-sensitive suffix test, so any object's handler ending in
            // "FetchData", such as "Detail_FetchData", also gets the function form.
            return name.EndsWith("FetchData");
        }

        /// <summary>
        /// The text must match exactly what Navigate searches for. A VB Sub has no parentheses
        /// ("Sub Detail_Format"), while a VB FetchData becomes "Function
        /// ActiveReport_FetchData(ByVal EOF as Boolean) as Boolean".
        /// </summary>
        private string CreateMethodDeclaration(string name, bool isFetchDataMethod)
        {
            switch (_scriptLanguage)
            {
                case ScriptEditorLanguage.CSharp:
                    {
                        return string.Format("public {0} {1}({2})", (isFetchDataMethod ? "bool" : "void"), name,
                            (isFetchDataMethod ? "bool eof" : string.Empty));
                    }
                case ScriptEditorLanguage.VbNet:
                    {
                        return string.Format("{0} {1}{2}", (isFetchDataMethod ? "Function" : "Sub"), name,
                            (isFetchDataMethod ? "(ByVal EOF as Boolean) as Boolean" : string.Empty));
                    }
                default:
                    throw new InvalidOperationException("Don't know how to create method declaration for language " + _scriptLanguage.ToString());
            }
        }


        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScriptEditor));
            this.seScript = new VelneNo.Editor.SyntaxEdit(this.components);
            this.tsScript = new GrapeCity.ActiveReports.Design.Win.Internal.EditorTextSource(this.components);
            this.lblObject = new System.Windows.Forms.Label();
            this.cmbObject = new System.Windows.Forms.ComboBox();
            this.lblEvent = new System.Windows.Forms.Label();
            this.cmbEvent = new System.Windows.Forms.ComboBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // seScript
            // 
            resources.ApplyResources(this.seScript, "seScript");
            this.seScript.BackColor = System.Drawing.SystemColors.Window;
            this.seScript.BorderStyle = VelneNo.Common.EditBorderStyle.System;
            this.tableLayoutPanel1.SetColumnSpan(this.seScript, 5);
            this.seScript.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.seScript.Gutter.Options = VelneNo.Editor.GutterOptions.PaintLineNumbers | VelneNo.Editor.GutterOptions.PaintLinesOnGutter | VelneNo.Editor.GutterOptions.PaintBookMarks | VelneNo.Editor.GutterOptions.PaintLineModificators | VelneNo.Editor.GutterOptions.SelectLineOnClick;
            this.seScript.Name = "seScript";
            this.seScript.Outlining.AllowOutlining = true;
            this.seScript.Scrolling.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Both;
            this.seScript.Source = this.tsScript;
            this.seScript.WordWrap = false;
            this.seScript.TextChanged += new System.EventHandler(this.seScript_TextChanged);
            // 
            // lblObject
            // 
            resources.ApplyResources(this.lblObject, "lblObject");
            this.lblObject.Name = "lblObject";
            // 
            // cmbObject
            // 
            this.cmbObject.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbObject.FormattingEnabled = true;
            resources.ApplyResources(this.cmbObject, "cmbObject");
            this.cmbObject.Name = "cmbObject";
            this.cmbObject.SelectedIndexChanged += new System.EventHandler(this.cmbObject_SelectedIndexChanged);
            // 
            // lblEvent
            // 
            resources.ApplyResources(this.lblEvent, "lblEvent");
            this.lblEvent.Name = "lblEvent";
            // 
            // cmbEvent
            // 
            this.cmbEvent.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbEvent.FormattingEnabled = true;
            resources.ApplyResources(this.cmbEvent, "cmbEvent");
            this.cmbEvent.Name = "cmbEvent";
            this.cmbEvent.SelectedIndexChanged += new System.EventHandler(this.cmbEvent_SelectedIndexChanged);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.lblObject, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.seScript, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.cmbEvent, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.cmbObject, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblEvent, 2, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // ScriptEditor
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ScriptEditor";
            resources.ApplyResources(this, "$this");
            this.Enter += new System.EventHandler(this.OnEnter);
            this.Leave += new System.EventHandler(this.OnLeave);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// When the drop-downs are hidden, the editor fills the control; when they are shown, it
        /// returns to its table cell, which spans five columns.
        /// </summary>
        public void SetComboBoxesVisibility(bool visible)
        {
            cmbEvent.Visible = visible;
            cmbObject.Visible = visible;
            lblObject.Visible = visible;
            lblEvent.Visible = visible;
            if (visible)
                seScript.Dock = System.Windows.Forms.DockStyle.None;
            else
            {
                seScript.Dock = DockStyle.Fill;
            }
        }

        /// <summary>
        /// Replaces the event list for the chosen object. Leaving no event selected means
        /// cmbEvent_SelectedIndexChanged returns early, so changing the object never navigates by
        /// itself.
        /// </summary>
        private void cmbObject_SelectedIndexChanged(object sender, EventArgs e)
        {
            string selectedObjectName = (string)cmbObject.SelectedItem;
            if (selectedObjectName != null)
            {
                cmbEvent.Items.Clear();
                if (DEFAULT_OBJECTS[0].Equals(selectedObjectName))
                {
                    cmbEvent.Items.AddRange(REPORT_EVENTS);
                }
                else
                {
                    cmbEvent.Items.AddRange(SECTION_EVENTS);
                }
                cmbEvent.SelectedIndex = -1;
            }
        }

        private void cmbEvent_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Both an object and an event are needed to build the handler name; clearing either
            // list can raise this event with null items.
            if (cmbObject.SelectedItem == null || cmbEvent.SelectedItem == null)
            {
                return;
            }
            Navigate((string)cmbObject.SelectedItem, (string)cmbEvent.SelectedItem);
        }

        /// <summary>
        /// Ignores text changes made by this code and changes made while no report is loaded. The
        /// service is told the old and new script before the report is updated. Inside a
        /// transaction, the caret is stored in ScriptEditorPositionForUndo before Script changes
        /// and in ScriptEditorPositionForRedo after, so undo and redo can place the caret.
        /// Properties are looked up by name and skipped when absent.
        /// </summary>
        private void seScript_TextChanged(object sender, EventArgs e)
        {
            if (_isScriptChangedFromOutside || _report == null)
            {
                return;
            }

            if (EUDService != null)
            {
                EUDService.OnScriptChanged(_report.Script, tsScript.Text);
            }

            DesignerTransaction transaction = null;
            try
            {
                if (_reportDesignerMain != null && _reportDesignerMain.DesignerHost != null)
                {
                    transaction = _reportDesignerMain.DesignerHost.CreateTransaction("ScriptEditing");
                }
                if (transaction != null)
                {
                    PropertyDescriptor property = TypeDescriptor.GetProperties(_report)["ScriptEditorPositionForUndo"];
                    if (property != null)
                    {
                        property.SetValue(_report, tsScript.Position);
                    }
                }
                PropertyDescriptor propertyy = TypeDescriptor.GetProperties(_report)["Script"];
                if (propertyy != null)
                {
                    propertyy.SetValue(_report, tsScript.Text);

                }
                if (transaction != null)
                {
                    PropertyDescriptor property = TypeDescriptor.GetProperties(_report)["ScriptEditorPositionForRedo"];
                    if (property != null)
                    {
                        property.SetValue(_report, tsScript.Position);
                    }
                }

            }
            catch (Exception ex)
            {
                // On failure the editor text reverts to the report's script, with the flag raised
                // so the revert does not re-enter this handler. The previous flag value is then
                // restored.
                _reportDesignerMain.UISerivce.ShowError(ex);
                bool temp = _isScriptChangedFromOutside;
                _isScriptChangedFromOutside = true;
                tsScript.Text = ScriptFormatter.FixScript(_report.Script);
                _isScriptChangedFromOutside = temp;
            }
            finally
            {
                // The transaction is committed even after a failure, closing the unit opened
                // above.
                if (transaction != null)
                {
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Each time focus enters, the combo boxes are emptied and the text, language and object
        /// list are reloaded from the report. The flag is raised so the reload is not saved.
        /// Modified is reset so the reload does not count as a user edit.
        /// </summary>
        private void OnEnter(object sender, EventArgs e)
        {
            if (_report != null)
            {
                ClearControlElements();
                bool temp = _isScriptChangedFromOutside;
                _isScriptChangedFromOutside = true;
                UpdateContent(_report);
                _isScriptChangedFromOutside = temp;
                seScript.Modified = false;
                seScript.Refresh();
            }
        }

        private void OnLeave(object sender, EventArgs e)
        {
            // Closes the find dialog when focus leaves, so it does not outlive its editor session.
            if (seScript.SearchDialog.Visible)
                seScript.SearchDialog.Close();
        }

        /// <summary>
        /// Moves the edit control's caret; EditorPosition sets the text source position instead.
        /// </summary>
        public void SetPosition(Point position)
        {
            seScript.Position = position;
        }

        internal VelneNo.Editor.SyntaxEdit EditControl
        {
            get { return seScript; }
        }

        /// <summary>
        /// Assigns the edit control's text directly, without FixScript normalization and without
        /// raising the flag.
        /// </summary>
        internal void FOR_TESTS_ONLY_SetScript(string script)
        {
            seScript.Text = script;
        }

        /// <summary>
        /// Copies the items into a plain array so callers get a snapshot that does not track later
        /// changes.
        /// </summary>
        private static object[] ToArray(ComboBox.ObjectCollection a)
        {
            object[] array = new object[a.Count];
            a.CopyTo(array, 0);
            return array;
        }

        internal object[] FOR_TESTS_ONLY_GetCmbObjectValues()
        {
            return ToArray(cmbObject.Items);
        }
        internal object[] FOR_TESTS_ONLY_GetCmbEventsValues()
        {
            return ToArray(cmbEvent.Items);
        }

        /// <summary>
        /// Builds a completion request, casting the integer to the completion type enumeration, and
        /// passes it to the edit control.
        /// </summary>
        internal void CodeCompletionTest(int type, Point start, Point end, bool needReparse)
        {
            CodeCompletionRequest args = new CodeCompletionRequest
            {
                CompletionType = (VelneNo.Syntax.CodeCompletionType)type,
                StartPosition = start,
                EndPosition = end,
                NeedReparse = needReparse
            };

            this.EditControl.CodeCompletion(args);
        }
    }
}
