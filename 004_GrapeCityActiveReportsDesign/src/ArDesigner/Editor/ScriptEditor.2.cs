/*
 * Hosts a script code editor for a section report inside the designer, with an object combo box
 * and an event combo box above the editor. Assigning Report loads the report's script, picks a C#
 * or VB parser from its language and fills the object list with the report and its sections.
 * Choosing an object and then an event navigates to the matching handler. User edits flow back
 * through seScript_TextChanged into the report's Script property inside a designer transaction.
 * The _isScriptChangedFromOutside flag stays raised around every programmatic text change, so
 * those changes are not written back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using VelneNo.Common;
using VelneNo.Editor;
using VelneNo.Syntax;
using VelneNo.Syntax.Parsers;
using GrapeCity.ActiveReports.Design.Editor;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.ArDesigner.Editor;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Editor
{
    internal partial class ScriptEditor : UserControl, IColorableControl
    {
        /// <summary>
        /// The first entry is the report-level object; cmbObject_SelectedIndexChanged compares
        /// against index 0 to choose the report event list instead of the section event list.
        /// </summary>
        private static readonly string[] DEFAULT_OBJECTS = new string[]
        {
            "ActiveReport",
        };

        private static readonly object[] REPORT_EVENTS =
        {
            "ReportStart",
            "ReportEnd",
            "PageStart",
            "PageEnd",
            "DataInitialize",
            "FetchData",
            "NoData",
        };

        private static readonly object[] SECTION_EVENTS =
        {
            "Format",
            "BeforePrint",
            "AfterPrint",
        };

        public ScriptEditor()
        {
            // Raised until Report is assigned, so text set during initialization never reaches
            // seScript_TextChanged's write-back path.
            _isScriptChangedFromOutside = true;
            // Localization runs before InitializeComponent, so designer-generated text can use the
            // localized strings.
            StringConsts.Localize(Thread.CurrentThread.CurrentUICulture);
            this.InitializeComponent();
            this.Font = DefaultFontFactory.ApplicationDefaultFont;
            LocalizeComponent();
            seScript.Lexer = this.CreateSyntaxParser(_scriptLanguage);
            tsScript.Text = string.Empty;
            // The strip is empty; its Opening handler shows the designer's own script-editor menu
            // at the cursor instead.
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
            // Without a report there is no Site to ask for the menu service, so the strip is left
            // as it is.
            if (_report == null) return;
            var menuCommandsService = (IMenuCommandService)_report.Site.GetService(typeof(IMenuCommandService));
            menuCommandsService.ShowContextMenu(ARMenuCommands.SelectedScriptEditorMenu, Cursor.Position.X, Cursor.Position.Y);
        }

        /// <inheritdoc />
        public IEnumerable<ColorableElement> GetElements()
        {
            // The border is cleared as a side effect before the color hooks are returned, so
            // themed backgrounds meet the edges. Each chained lambda gives one color to both
            // paired controls.
            if (seScript == null) return Enumerable.Empty<ColorableElement>();
            seScript.BorderStyle = EditBorderStyle.None;
            return new[]
            {
                new ColorableElement
                {
                    ControlType = ControlType.Panel,
                    ElementType = ElementType.ForeColor,
                    ApplyColor = color => lblObject.ForeColor = lblEvent.ForeColor = color,
                },
                new ColorableElement
                {
                    ControlType = ControlType.ComboBox,
                    ElementType = ElementType.BackColor,
                    ApplyColor = color => cmbObject.BackColor = cmbEvent.BackColor = color,
                },
                new ColorableElement
                {
                    ControlType = ControlType.ComboBox,
                    ElementType = ElementType.ForeColor,
                    ApplyColor = color => cmbObject.ForeColor = cmbEvent.ForeColor = color,
                },
                new ColorableElement
                {
                    ControlType = ControlType.SyntaxEditor,
                    ElementType = ElementType.BackColor,
                    ApplyColor = color => BackColor = seScript.Gutter.BrushColor = color,
                },
                new ColorableElement
                {
                    ControlType = ControlType.SyntaxEditor,
                    ElementType = ElementType.ForeColor,
                    ApplyColor = color => seScript.Gutter.LineNumbersForeColor = color,
                },
            };
        }

        /// <inheritdoc />
        public IEnumerable<IColorableControl> GetChildControls()
        {
            return Enumerable.Empty<IColorableControl>();
        }

        /// <summary>
        /// Get or set script language
        /// </summary>
        [DefaultValue(ScriptEditorLanguage.CSharp)]
        [Description("Get or set script language")]
        internal ScriptEditorLanguage ScriptLanguage
        {
            get { return _scriptLanguage; }

            set
            {
                // RefreshReportObjects(null) runs on the current lexer, before any swap, so the
                // outgoing parser drops its report objects. The refresh with _report afterwards
                // then reaches whichever parser is active.
                ScriptParser.RefreshReportObjects(null);

                if (value != _scriptLanguage)
                {
                    seScript.Lexer = this.CreateSyntaxParser(value);
                    _scriptLanguage = value;
                }

                ScriptParser.RefreshReportObjects(_report);
            }
        }

        internal IReportScriptParser ScriptParser
        {
            // Null when the lexer does not implement IReportScriptParser; callers here dereference
            // it without a check.
            get { return seScript.Lexer as IReportScriptParser; }
        }

        private IARDesignerService EUDService
        {
            // Lazily resolved from the report's site on first use, so _report and its Site must be
            // set by then. A null result is fetched again on the next access.
            get
            {
                if (_endUserDesignerService == null)
                {
                    _endUserDesignerService =
                        _report.Site.GetService(typeof(IARDesignerService)) as IARDesignerService;
                }

                return _endUserDesignerService;
            }
        }

        internal ReportDesignerMain ReportDesignerMain
        {
            set
            {
                _reportDesignerMain = value;
            }
        }

        internal SectionReport Report
        {
            // While the flag is raised, UpdateContent's text and language changes cannot fire a
            // write-back into the old or new report.
            set
            {
                _isScriptChangedFromOutside = true; // control isn't still ready, disable OnScriptChanged

                if (value != null)
                {
                    // UpdateContent's language switch refreshes the parser with the previous
                    // _report, which is why the report is refreshed again once the field has been
                    // assigned.
                    UpdateContent(value);
                }
                else
                {
                    ClearContent();
                }

                _report = value;

                ScriptParser.RefreshReportObjects(_report);

                _isScriptChangedFromOutside = false;
            }
        }

        internal string Script
        {
            get { return tsScript.Text; }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                _isScriptChangedFromOutside = true;
                // The text is normalized by FixScript before display, and the flag keeps this
                // assignment from being pushed back into the report as a user edit.
                tsScript.Text = ScriptFormatter.FixScript(value);
                // Reparses right away so outlining, completion and error lists match the new text.
                tsScript.Lexer.Update();
                _isScriptChangedFromOutside = false;
            }
        }

        internal Point EditorPosition
        {
            set { tsScript.Position = value; }
        }

        public void Navigate(string obj, string eventName)
        {
            // Joins object and event with an underscore, e.g. "Detail" and "Format" become
            // "Detail_Format", the same naming CreateEventHandler gives generated handlers.
            string memberName = string.Format("{0}_{1}", obj, eventName);
            Navigate(memberName);
        }

        #region Cut/Copy/Paste/Delete/SelectAll/Undo/Redo/Indent/Unindent

        /// <summary>
        /// Returns a value indicating whether the Copy operation can be performed.
        /// </summary>
        public bool CanCopy()
        {
            // A null selection or an empty selection both yield false before the editor's own
            // CanCopy is consulted.
            if (seScript.Selection != null)
            {
                if (seScript.Selection.SelectionLength != 0)
                    return seScript.Selection.CanCopy();
            }
            return false;
        }

        /// <summary>
        /// Returns a value indicating whether the Cut operation can be performed.
        /// </summary>
        public bool CanCut()
        {
            if (seScript.Selection != null)
            {
                if (seScript.Selection.SelectionLength != 0)
                    return seScript.Selection.CanCut();
            }
            return false;
        }

        /// <summary>
        /// Returns a value indicating whether the Paste operation can be performed.
        /// </summary>
        public bool CanPaste()
        {
            // True when there is no selection object, unlike the other checks, which require one.
            return seScript.Selection == null || seScript.Selection.CanPaste();
        }

        public bool CanDelete()
        {
            return seScript.Selection != null && seScript.Selection.SelectionLength != 0;
        }

        /// <summary>
        /// Performs the Cut operation on the specified data.
        /// </summary>
        public void CutSelected()
        {
            if (CanCut())
                seScript.Selection.Cut();
        }

        /// <summary>
        /// Performs the Copy operation on the specified data.
        /// </summary>
        public void CopySelected()
        {
            if (CanCopy())
                seScript.Selection.Copy();
        }

        /// <summary>
        /// Performs the Paste operation on the pasted data.
        /// </summary>
        public void Paste()
        {
            seScript.Selection.Paste();
        }

        public void DeleteSelected()
        {
            if (CanDelete())
                seScript.Selection.Delete();
        }

        /// <summary>
        /// Both indent checks always return true, so Indent and Outdent go straight to the
        /// selection.
        /// </summary>
        public bool CanIndent()
        {
            return true;
        }

        public bool CanOutdent()
        {
            return true;
        }

        public void Indent()
        {
            if (CanIndent())
                seScript.Selection.Indent();
        }

        public void Outdent()
        {
            if (CanOutdent())
                seScript.Selection.UnIndent();
        }

        public void SelectAll()
        {
            seScript.Selection.SelectAll();
        }

        public bool CanUndo()
        {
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
        #endregion

        /// <summary>
        /// Builds a fresh parser for each call and subscribes parser_TextReparsed on it, so every
        /// reparse reports syntax errors. Languages other than CSharp and VbNet throw.
        /// </summary>
        private NetSyntaxParser CreateSyntaxParser(ScriptEditorLanguage language)
        {
            NetSyntaxParser parser;
            switch (language)
            {
                case ScriptEditorLanguage.CSharp:
                    parser = new CsSnippetParser();
                    break;
                case ScriptEditorLanguage.VbNet:
                    parser = new VbSnippetParser();
                    break;
                default:
                    throw new InvalidOperationException("Don't know which parser use for language " + _scriptLanguage);
            }
            parser.Options = SyntaxOptions.Outline | SyntaxOptions.SmartIndent |
                             SyntaxOptions.CodeCompletion | SyntaxOptions.SyntaxErrors |
                             SyntaxOptions.AutoComplete | SyntaxOptions.FormatCase | SyntaxOptions.FormatSpaces;
            parser.TextReparsed += this.parser_TextReparsed;
            return parser;
        }

        private void parser_TextReparsed(object sender, EventArgs e)
        {
            // Reads the field rather than EUDService, so errors are forwarded only after the
            // service has been resolved once, e.g. by a first user edit.
            var parser = (NetSyntaxParser)sender;
            if (_endUserDesignerService != null)
            {
                var errors = new List<Exception>();
                CollectErrors(parser.SyntaxTree.Root, errors);

                _endUserDesignerService.OnScriptErrorsChanged(errors.ToArray());
            }
        }

        /// <summary>
        /// Depth-first walk that appends a node's own errors before those of its children, so
        /// errors arrive in tree order.
        /// </summary>
        private static void CollectErrors(CodeBlock rootNode, List<Exception> errors)
        {
            if (rootNode == null)
                return;

            if (rootNode.HasErrors)
            {
                errors.AddRange(Array.ConvertAll(rootNode.Errors, error => new Exception(string.Format(CommonResources.ScriptEditor_ExceptionMessage, error.Position.Y + 1, error.Name, error.Description)) { Source = "Script:" + (error.Position.Y + 1), Data = { { "pos", error.Position } } }));
            }

            if (rootNode.HasChildren)
            {
                foreach (var cNode in rootNode.Childs)
                {
                    CollectErrors(cNode, errors);
                }
            }
        }

        private void UpdateContent(SectionReport report)
        {
            // The script text is set before the language switch; the lexer created by that switch
            // then parses the new text.
            tsScript.Text = ScriptFormatter.FixScript(report.Script);

            SetScriptLanguage(report.ScriptLanguage);

            // Appends to the combo box without clearing it, so callers that reload must clear the
            // items first, as OnEnter does.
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
            // Order is "ActiveReport" first, then each section name in collection order, e.g.
            // "ActiveReport", "PageHeader", "Detail".
            cmbObject.Items.AddRange(DEFAULT_OBJECTS);

            foreach (Section section in sections)
            {
                cmbObject.Items.Add(section.Name);
            }
        }

        private void SetScriptLanguage(string language)
        {
            // Only the exact, case-sensitive values "VB.NET" and "VBScript" select VB; any other
            // value, including null or "vb.net", falls back to C#.
            if (("VB.NET".Equals(language)) || ("VBScript".Equals(language)))
            {
                this.ScriptLanguage = ScriptEditorLanguage.VbNet;
            }
            else
            {
                this.ScriptLanguage = ScriptEditorLanguage.CSharp;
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
        /// Breadth-first search: every node of one level is checked in order before the children of
        /// the non-matching nodes form the next level. The shallowest match wins, and null comes
        /// back once a level has no children.
        /// </summary>
        private static CodeBlock FindFirstNode(IEnumerable<CodeBlock> listOfNodes, string nodeName, int nodeType)
        {
            var childNodes = new List<CodeBlock>();
            foreach (var node in listOfNodes)
            {
                if (node.Name.Equals(nodeName) && node.NodeType == nodeType)
                {
                    return node;
                }

                if (!node.HasChildren)
                {
                    continue;
                }

                childNodes.AddRange(node.Childs);
            }

            return childNodes.Count == 0 ? null : FindFirstNode(childNodes, nodeName, nodeType);
        }

        private static CodeBlock FindFirstNode(CodeBlock node, string nodeName, int nodeType)
        {
            // Starts with the node's children, so the given node itself is never matched.
            return node.HasChildren ? FindFirstNode(node.Childs, nodeName, nodeType) : null;
        }

        private CodeBlock FindEventHandlerNode(string eventName)
        {
            var csRoot = ((NetSyntaxParser) this.seScript.Lexer).SyntaxTree.Root;
            return FindFirstNode(csRoot, eventName, 17);
        }

        /// <summary>
        /// Output for "ActiveReport_FetchData" in C# is "public bool ActiveReport_FetchData(bool
        /// eof)", then "{", a tab and "return eof;", "}", then blank lines. For "Detail_Format" in
        /// VB it is "Sub Detail_Format", a tab-only line and "End Sub".
        /// </summary>
        internal string CreateEventHandler(string eventName)
        {
            var isFetchDataMethod = IsFetchDataMethod(eventName);

            var srtEventHandler = new StringBuilder()
                .AppendLine(CreateMethodDeclaration(eventName, isFetchDataMethod))
                .AppendLine(CreateMethodBody(eventName, isFetchDataMethod))
                .AppendLine()
                .ToString();
            return srtEventHandler;
        }

        private string CreateMethodBody(string eventName, bool isFetchEventMethod)
        {
            var sb = new StringBuilder();
            // For VB, a FetchData function returns its value by assigning EOF to the function
            // name, e.g. "ActiveReport_FetchData = EOF". A Sub gets a tab-only placeholder line.
            switch (this._scriptLanguage)
            {
                case ScriptEditorLanguage.CSharp:
                    sb.AppendLine("{");
                    sb.AppendLine("\t" + (isFetchEventMethod ? "return eof;" : string.Empty));
                    sb.AppendLine("}");
                    break;
                case ScriptEditorLanguage.VbNet:
                    sb.AppendLine("\t" + (isFetchEventMethod ? eventName + " = EOF" : string.Empty));
                    sb.AppendLine("End " + (isFetchEventMethod ? "Function" : "Sub"));
                    break;
                default:
                    throw new InvalidOperationException("Don't know how to create body for language " + _scriptLanguage);
            }
            return sb.ToString();
        }

        private static bool IsFetchDataMethod(string eventName)
        {
            // Any name ending in "FetchData" counts, so "ActiveReport_FetchData" returns a bool
            // while "Detail_Format" returns void or is a Sub.
            return eventName.EndsWith("FetchData");
        }

        private string CreateMethodDeclaration(string eventName, bool isFetchEventMethod)
        {
            switch (this._scriptLanguage)
            {
                case ScriptEditorLanguage.CSharp:
                    return string.Format("public {0} {1}({2})",
                        isFetchEventMethod ? "bool" : "void",
                        eventName,
                        isFetchEventMethod ? "bool eof" : string.Empty);
                case ScriptEditorLanguage.VbNet:
                    return string.Format("{0} {1}{2}",
                        isFetchEventMethod ? "Function" : "Sub",
                        eventName,
                        isFetchEventMethod ? "(ByVal EOF as Boolean) as Boolean" : string.Empty);
                default:
                    throw new InvalidOperationException("Don't know how to create method declaration for language " +
                                                        _scriptLanguage);
            }
        }

        public void SetComboBoxesVisibility(bool value)
        {
            cmbEvent.Visible = value;
            cmbObject.Visible = value;
            lblObject.Visible = value;
            lblEvent.Visible = value;
            // When the combo boxes are shown the editor is undocked so it keeps its designed
            // bounds below them; when they are hidden it fills the whole control.
            if (value)
            {
                this.seScript.Dock = DockStyle.None;
            }
            else
            {
                this.seScript.Dock = DockStyle.Fill;
            }
        }

        private void cmbObject_SelectedIndexChanged(object sender, EventArgs e)
        {
            var object2Select = cmbObject.SelectedItem as string;
            if (object2Select != null)
            {
                cmbEvent.Items.Clear();

                // Any name other than the report entry is a section, so it gets Format,
                // BeforePrint and AfterPrint.
                if (DEFAULT_OBJECTS[0].Equals(object2Select))
                {
                    cmbEvent.Items.AddRange(REPORT_EVENTS);
                }
                else
                {
                    cmbEvent.Items.AddRange(SECTION_EVENTS);
                }

                // Leaves no event selected, so the user has to choose an event before any
                // navigation happens.
                cmbEvent.SelectedIndex = -1;
            }
        }

        private void cmbEvent_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Both selections are passed as they are; string.Format writes a null as an empty
            // string.
            Navigate((string)cmbObject.SelectedItem, (string)cmbEvent.SelectedItem);
        }

        private void seScript_TextChanged(object sender, EventArgs e)
        {
            // Skips programmatic changes and edits made while no report is attached, so only user
            // typing reaches the report.
            if (_isScriptChangedFromOutside || _report == null)
                return;

            if (EUDService != null)
            {
                // Runs before the property write, so _report.Script still holds the old text and
                // the service gets both old and new scripts.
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
                    // The caret position is stored before the script changes, so an undo of this
                    // transaction can put the caret back. The redo position is stored after the
                    // change.
                    var undoProp = TypeDescriptor.GetProperties(_report)["ScriptEditorPositionForUndo"];
                    undoProp?.SetValue(_report, tsScript.Position);
                }
                // The value goes through the property descriptor instead of being assigned
                // directly, so designer change notifications can record it in the open
                // transaction.
                var property = TypeDescriptor.GetProperties(_report)["Script"];
                property?.SetValue(_report, tsScript.Text); // we already changed the position, we need simple setter for script, without reposition on undo/redo

                if (transaction != null)
                {
                    var undoProp = TypeDescriptor.GetProperties(_report)["ScriptEditorPositionForRedo"];
                    undoProp?.SetValue(_report, tsScript.Position);
                }
            }
            catch (Exception ex)
            {
                // On failure the error is shown and the editor text is rolled back to the report's
                // script. The flag is raised during the rollback so it does not re-enter this
                // handler, then restored to its prior value.
                _reportDesignerMain.UISerivce.ShowError(ex);
                var old = _isScriptChangedFromOutside;
                _isScriptChangedFromOutside = true;
                tsScript.Text = ScriptFormatter.FixScript(_report.Script);
                _isScriptChangedFromOutside = old;
            }
            finally
            {
                // Commits even after a failure, which closes the transaction opened above.
                if (transaction != null)
                {
                    transaction.Commit();
                }
            }
        }

        private void OnEnter(object sender, EventArgs e)
        {
            // Entering reloads the report so the editor shows any script changes made elsewhere.
            // The combo boxes are cleared first because SetElementsValues appends.
            if (_report != null)
            {
                ClearControlElements();
                UpdateContent(_report);
                // Resets the modified flag after the reload, so the editor does not treat reloaded
                // text as unsaved edits.
                seScript.Modified = false;
                seScript.Refresh();
            }
        }

        private void OnLeave(object sender, EventArgs e)
        {
            // Closes an open search dialog when focus leaves the editor.
            if (seScript.SearchDialog.Visible)
            {
                seScript.SearchDialog.Close();
            }
        }

        #region For Tests

        public void SetPosition(Point position)
        {
            seScript.Position = position;
        }

        internal SyntaxEdit EditControl
        {
            get { return seScript; }
        }

        internal void FOR_TESTS_ONLY_SetScript(string text)
        {
            seScript.Text = text;
        }

        private static object[] ToArray(ComboBox.ObjectCollection items)
        {
            // Copies the items into a plain array, so later changes to the combo box do not affect
            // the returned values.
            object[] result = new object[items.Count];
            items.CopyTo(result, 0);
            return result;
        }

        internal object[] FOR_TESTS_ONLY_GetCmbObjectValues()
        {
            return ToArray(cmbObject.Items);
        }

        internal object[] FOR_TESTS_ONLY_GetCmbEventsValues()
        {
            return ToArray(cmbEvent.Items);
        }

        internal void CodeCompletionTest(int completionType, Point startPosition, Point startOfWord, bool needReparse)
        {
            // The int is cast to CodeCompletionType without a range check; startOfWord becomes the
            // completion's EndPosition.
            var CodeCompletionArgumentsArgs = new CodeCompletionArgs
            {
                CompletionType = (CodeCompletionType)completionType,
                StartPosition = startPosition,
                EndPosition = startOfWord,
                NeedReparse = needReparse
            };
            EditControl.CodeCompletion(CodeCompletionArgumentsArgs);
        }

        #endregion
    }
}
