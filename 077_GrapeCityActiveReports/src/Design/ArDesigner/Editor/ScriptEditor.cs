/*
 * Edits a section report's script in a syntax-highlighting editor, with object and event
 * drop-downs that jump to an event handler or append a new stub for it. Assigning Report loads the
 * script text, picks the parser by language and lists the report's sections. User edits flow back
 * through seScript_TextChanged into the report's Script property inside a designer transaction
 * that also records caret positions. The _isScriptChangedFromOutside flag keeps programmatic text
 * loads from being written back. Each reparse walks the syntax tree for errors and hands them to
 * the designer service.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.Editor;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using VelneNo.Common;
using VelneNo.Editor;
using VelneNo.Editor.TextSource;
using VelneNo.Syntax;
using VelneNo.Syntax.Parsers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Editor
{
  internal class ScriptEditor : UserControl, IColorableControl
  {
    /// <summary>
    /// Entry 0 stands for the report itself: cmbObject_SelectedIndexChanged compares against it to
    /// choose REPORT_EVENTS over SECTION_EVENTS.
    /// </summary>
    internal static readonly string[] DEFAULT_OBJECTS = new[]
    {
      "ActiveReport"
    };
    internal static readonly string[] REPORT_EVENTS = new[]
    {
      "ReportStart",
      "ReportEnd",
      "PageStart",
      "PageEnd",
      "DataInitialize",
      "FetchData",
      "NoData"
    };
    internal static readonly string[] SECTION_EVENTS = new[]
    {
      "Format",
      "BeforePrint",
      "AfterPrint",
    };
    private IContainer components;
    private IARDesignerService _endUserDesignerService;
    /// <summary>
    /// Starts true, so text set before a report is attached never reaches seScript_TextChanged's
    /// write-back; the Report setter clears it at the end.
    /// </summary>
    private bool _isScriptChangedFromOutside = true;
    private SectionReport _report;
    private ReportDesignerMain _reportDesignerMain;
    private ScriptEditorLanguage _scriptLanguage;
    private SyntaxEdit seScript;
    private Label lblObject;
    private ComboBox cmbObject;
    private Label lblEvent;
    private ComboBox cmbEvent;
    private TextSource2 tsScript;
    private bool _isDirtry;
    private TableLayoutPanel tableLayoutPanel1;

    /// <summary>
    /// Initializes a new instance of the <see cref="ScriptEditor"/> class.
    /// </summary>
    public ScriptEditor()
    {
      // Localizes string resources for the current UI culture before any control text is created.
      StringConsts.Localize(Thread.CurrentThread.CurrentUICulture);
      InitializeComponent();
      this.Font = DefaultFontFactory.ApplicationDefaultFont;
      LocalizeComponent();

      // Builds the parser for the current _scriptLanguage value; ScriptParser casts this Lexer, so
      // it must exist before any property setter runs.
      this.seScript.Lexer = CreateSyntaxParser(_scriptLanguage);
      this.tsScript.Text = string.Empty;
      // An empty strip is attached so Opening fires; the handler shows the designer's own
      // script-editor menu instead.
      this.seScript.ContextMenuStrip = new ContextMenuStrip();
      this.seScript.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
    }

    private void LocalizeComponent()
    {
      this.lblObject.Text = Dialogs.Resources.lblObject_Text;
      this.lblEvent.Text = Dialogs.Resources.lblEvent_Text;
    }

    private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
    {
      if (this._report == null)
        return;

      ((IMenuCommandService)((IComponent)this._report).Site.GetService(typeof(IMenuCommandService))).ShowContextMenu(ARMenuCommands.SelectedScriptEditorMenu, Cursor.Position.X, Cursor.Position.Y);
    }

    public IEnumerable<ColorableElement> GetElements()
    {
      if (seScript == null)
        return Enumerable.Empty<ColorableElement>();
      // Requesting theme elements also drops the editor's border as a side effect.
      this.seScript.BorderStyle = EditBorderStyle.None;
      return new[]
      {
        new ColorableElement
        {
          ControlType = ControlType.Label,
          ElementType = ElementType.Text,
          ApplyColor = new Action<Color>((c) =>
          {
            lblObject.ForeColor = lblEvent.ForeColor = c;
          }),
        },
        new ColorableElement
        {
          ControlType = ControlType.ComboBox,
          ElementType = ElementType.Background,
          ApplyColor = c =>
          {
            cmbObject.BackColor = cmbEvent.BackColor = c;
          }
        },
        new ColorableElement
        {
          ControlType = ControlType.ComboBox,
          ElementType = ElementType.Text,
          ApplyColor = c =>
          {
            cmbObject.ForeColor = cmbEvent.ForeColor = c;
          }
        },
        new ColorableElement
        {
          ControlType = ControlType.ScriptEditorGutter,
          ElementType = ElementType.Background,
          ApplyColor = c =>
          {
            // The gutter background colour is also applied to the control itself, so the area
            // around the editor matches the gutter.
            BackColor = seScript.Gutter.BrushColor = c;
          }
        },
        new ColorableElement
        {
          ControlType = ControlType.ScriptEditorGutter,
          ElementType = ElementType.Text,
          ApplyColor = c =>
          {
            seScript.Gutter.LineNumbersForeColor = c;
          }
        },
      };
    }

    public IEnumerable<IColorableControl> GetChildControls()
    {
      return Enumerable.Empty<IColorableControl>();
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public Action<IColorableControl> ReApplyColors { get; set; }

    internal IReportScriptParser ScriptParser
    {
      get { return (IReportScriptParser)this.seScript.Lexer; }
    }

    /// <summary>
    /// Looked up once from the report's Site and cached; the first access needs a non-null, sited
    /// _report, which seScript_TextChanged checks before calling it.
    /// </summary>
    private IARDesignerService EUDService
    {
      get
      {
        if (this._endUserDesignerService == null)
          this._endUserDesignerService = ((IComponent)this._report).Site.GetService(typeof(IARDesignerService)) as IARDesignerService;
        return this._endUserDesignerService;
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    internal ReportDesignerMain ReportDesignerMain
    {
      set
      {
        this._reportDesignerMain = value;
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    internal SectionReport Report
    {
      set
      {
        // Flag is raised while the editor text is replaced, so the resulting TextChanged events
        // are not copied back into the report.
        this._isScriptChangedFromOutside = true;
        if (value == null)
          this.ClearContent();
        else
          this.UpdateContent(value);

        this._report = value;
        // Runs after _report is assigned; inside UpdateContent, the ScriptLanguage setter still
        // refreshes with the previous report.
        this.ScriptParser.RefreshReportObjects(this._report);
        this._isScriptChangedFromOutside = false;
      }
    }

    [DefaultValue(ScriptEditorLanguage.CSharp)]
    [Description("Get or set script language")]
    internal ScriptEditorLanguage ScriptLanguage
    {
      get { return this._scriptLanguage; }
      set
      {
        // Detaches report objects from the current parser before it may be replaced, then attaches
        // them to whichever parser is active afterwards.
        this.ScriptParser.RefreshReportObjects(null);
        if (value != this._scriptLanguage)
        {
          this.seScript.Lexer = this.CreateSyntaxParser(value);
          this._scriptLanguage = value;
        }
        this.ScriptParser.RefreshReportObjects(this._report);
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    internal string Script
    {
      get { return this.tsScript.Text; }
      set
      {
        if (value == null)
          throw new ArgumentNullException(nameof (value));
        this._isScriptChangedFromOutside = true;
        // Line endings are normalized before display; a null value was rejected above.
        this.tsScript.Text = ScriptLineNormalizer.FixScript(value);
        // Forces a reparse so outlining and error reporting match the new text immediately.
        this.tsScript.Lexer.Update();
        this._isScriptChangedFromOutside = false;
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    internal Point EditorPosition
    {
      set
      {
        this.tsScript.Position = value;
      }
    }

    /// <summary>
    /// Looks the handler up by name in the syntax tree. If it is missing, the generated declaration
    /// is searched as plain text, and only when that also fails is a new stub appended. The caret
    /// then moves to the result.
    /// </summary>
    public void Navigate(string eventHandler)
    {
      SyntaxNode handlerNode = this.FindEventHandlerNode(eventHandler);
      Point point = Point.Empty;
      if (handlerNode == null)
      {
        string str = this.CreateMethodDeclaration(eventHandler, ScriptEditor.IsFetchDataMethod(eventHandler));
        int num;
        Match match;
        // point is passed by ref so Find can report where a matching declaration sits; the search
        // is case-sensitive and whole-word.
        if (!this.seScript.Find(str, TextSource.SearchOptions.CaseSensitive | TextSource.SearchOptions.WholeWordsOnly | TextSource.SearchOptions.EntireScope | TextSource.SearchOptions.SearchHiddenText, (Regex) null, ref point, out num, out match))
        {
          this.tsScript.Text += this.CreateEventHandler(eventHandler);
          // Counts five lines back from the new end of text to put the caret into the stub that
          // was just appended.
          point = new Point(0, this.tsScript.Lines.Count - 5);
        }
      }
      else
      {
        point = handlerNode.Position;
        if (handlerNode.HasAttributes)
        {
          // Attribute indices differ per language; the caret goes to the midpoint of the two
          // chosen attribute positions.
          Point position1 = handlerNode.Attributes[this._scriptLanguage == ScriptEditorLanguage.CSharp ? 3 : 1].Position;
          Point position2 = handlerNode.Attributes[this._scriptLanguage == ScriptEditorLanguage.CSharp ? 4 : 2].Position;
          // Example: positions (4,10) and (6,12) give X = (int)(10.5/2) = 5 and Y = (int)(22.5/2)
          // = 11.
          point.X = (int) ((double) (position1.X + position2.X + 0.5) / 2.0);
          point.Y = (int) ((double) (position1.Y + position2.Y + 0.5) / 2.0);
        }
      }
      this.seScript.Position = point;
      this.seScript.UpdateCaret();
      this.seScript.Refresh();
    }

    public void Navigate(string objectName, string eventName)
    {
      // Example: object "Detail" and event "Format" give handler name "Detail_Format".
      string eventHandler = string.Format("{0}_{1}", (object) objectName, (object) eventName);
      this.Navigate(eventHandler);
    }

    public bool CanCopy()
    {
      // Copy and cut are offered only when text is actually selected, not merely when a selection
      // object exists.
      if (this.seScript.Selection != null && this.seScript.Selection.SelectionLength != 0)
        return this.seScript.Selection.CanCopy();
      return false;
    }

    public bool CanCut()
    {
      if (this.seScript.Selection != null && this.seScript.Selection.SelectionLength != 0)
        return this.seScript.Selection.CanCut();
      return false;
    }

    public bool CanPaste()
    {
      if (this.seScript.Selection != null)
        return this.seScript.Selection.CanPaste();
      return true;
    }

    public bool CanDelete()
    {
      if (this.seScript.Selection != null)
        return this.seScript.Selection.SelectionLength != 0;
      return false;
    }

    public void CutSelected()
    {
      if (!this.CanCut())
        return;
      this.seScript.Selection.Cut();
    }

    public void CopySelected()
    {
      if (!this.CanCopy())
        return;
      this.seScript.Selection.Copy();
    }

    public void Paste()
    {
      this.seScript.Selection.Paste();
    }

    public void DeleteSelected()
    {
      if (!this.CanDelete())
        return;
      this.seScript.Selection.Delete();
    }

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
      if (!this.CanIndent())
        return;
      this.seScript.Selection.Indent();
    }

    public void Outdent()
    {
      if (!this.CanOutdent())
        return;
      this.seScript.Selection.UnIndent();
    }

    public void SelectAll()
    {
      this.seScript.Selection.SelectAll();
    }

    public bool CanUndo()
    {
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

    private const SyntaxOptions PARSER_OPTIONS = SyntaxOptions.Outline | SyntaxOptions.SmartIndent | SyntaxOptions.CodeCompletion | SyntaxOptions.SyntaxErrors | SyntaxOptions.AutoComplete | SyntaxOptions.FormatCase | SyntaxOptions.FormatSpaces;

    /// <summary>
    /// Throws for any language other than C# or VB.NET. Each new parser subscribes
    /// parser_TextReparsed so syntax errors are reported after every reparse.
    /// </summary>
    private ScriptLexer CreateSyntaxParser(ScriptEditorLanguage language)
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
          throw new InvalidOperationException("Don't know which parser use for language " + this._scriptLanguage.ToString());
      }
      parser.Options = SyntaxOptions.Outline | SyntaxOptions.SmartIndent | SyntaxOptions.CodeCompletion | SyntaxOptions.SyntaxErrors | SyntaxOptions.AutoComplete | SyntaxOptions.FormatCase | SyntaxOptions.FormatSpaces;
      parser.TextReparsed += new EventHandler(this.parser_TextReparsed);
      return parser;
    }

    private void parser_TextReparsed(object sender, EventArgs e)
    {
      NetSyntaxParser parser = (NetSyntaxParser) sender;
      // Uses the cached field rather than EUDService, so nothing is reported until EUDService has
      // been resolved at least once.
      if (this._endUserDesignerService == null)
        return;
      List<Exception> collectTo = new List<Exception>();
      ScriptEditor.CollectErrors(parser.SyntaxTree.Root, collectTo);
      this._endUserDesignerService.OnScriptErrorsChanged(collectTo.ToArray());
    }

    /// <summary>
    /// Depth-first walk that appends every node's syntax errors, parent before children, as
    /// Exception objects.
    /// </summary>
    private static void CollectErrors(SyntaxNode node, List<Exception> collectTo)
    {
      if (node == null)
        return;
      if (node.HasErrors)
      {
        Converter<SyntaxError, Exception> converter = (Converter<SyntaxError, Exception>) (f =>
        {
          return new Exception(string.Format(CommonResources.ScriptEditor_ExceptionMessage, (object) (f.Position.Y + 1), (object) f.Name, (object) f.Description))
          {
            Source = "Script:" + (f.Position.Y + 1).ToString(),
            Data = {
              {
                (object) "pos",
                (object) f.Position
              }
            }
          };
        });
        collectTo.AddRange((IEnumerable<Exception>) Array.ConvertAll<SyntaxError, Exception>(node.Errors, converter));
      }
      if (!node.HasChildren)
        return;
      using (IEnumerator<SyntaxNode> enumerator = ((IEnumerable<SyntaxNode>) node.Childs).GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          SyntaxNode current = enumerator.Current;
          ScriptEditor.CollectErrors(current, collectTo);
        }
      }
    }

    /// <summary>
    /// Text is loaded before the language is applied, so a language switch reparses the new text
    /// with the matching parser.
    /// </summary>
    private void UpdateContent(SectionReport report)
    {
      this.tsScript.Text = ScriptLineNormalizer.FixScript(report.Script);
      this.SetScriptLanguage(report.ScriptLanguage);
      this.SetElementsValues(report.Sections);
      this.ScriptParser.RefreshReportObjects(report);
    }

    private void ClearControlElements()
    {
      this.cmbObject.Items.Clear();
      this.cmbEvent.Items.Clear();
    }

    private void ClearContent()
    {
      this.tsScript.Text = string.Empty;
      this.ClearControlElements();
    }

    /// <summary>
    /// Appends without clearing; OnEnter clears both combo boxes before calling UpdateContent.
    /// </summary>
    private void SetElementsValues(SectionCollection sections)
    {
      this.cmbObject.Items.AddRange((object[]) ScriptEditor.DEFAULT_OBJECTS);
      foreach (Section section in sections)
        this.cmbObject.Items.Add((object) section.Name);
    }

    private void SetScriptLanguage(string language)
    {
      // Only the exact, case-sensitive strings "VB.NET" and "VBScript" select VB; any other value,
      // including null, selects C#.
      if ("VB.NET".Equals(language) || "VBScript".Equals(language))
        this.ScriptLanguage = ScriptEditorLanguage.VbNet;
      else
        this.ScriptLanguage = ScriptEditorLanguage.CSharp;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (this.components != null)
          this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Breadth-first search level by level: all nodes at one depth are checked before any of their
    /// children, so the shallowest match wins. Returns null when a level has no children left.
    /// </summary>
    private static SyntaxNode FindFirstNode(IEnumerable<SyntaxNode> nodes, string name, int nodeType)
    {
      List<SyntaxNode> nodeList = new List<SyntaxNode>();
      foreach (SyntaxNode node in nodes)
      {
        if (node.Name.Equals(name) && node.NodeType == nodeType)
          return node;
        if (node.HasChildren)
          nodeList.AddRange((IEnumerable<SyntaxNode>) node.Childs);
      }
      if (nodeList.Count == 0)
        return null;
      return ScriptEditor.FindFirstNode((IEnumerable<SyntaxNode>) nodeList, name, nodeType);
    }

    /// <summary>
    /// The node passed in is never compared itself; the search starts at its children.
    /// </summary>
    private static SyntaxNode FindFirstNode(SyntaxNode node, string name, int nodeType)
    {
      if (node.HasChildren)
        return ScriptEditor.FindFirstNode((IEnumerable<SyntaxNode>) node.Childs, name, nodeType);
      return null;
    }

    private SyntaxNode FindEventHandlerNode(string name)
    {
      // Searches the whole tree of the current parser for a node with this exact name and node
      // type 17.
      return ScriptEditor.FindFirstNode(((ScriptSyntaxParser) this.seScript.Lexer).SyntaxTree.Root, name, 17);
    }

    /// <summary>
    /// Example (C#): "ActiveReport_FetchData" yields the declaration line, a brace block containing
    /// "return eof;", and a trailing blank line.
    /// </summary>
    internal string CreateEventHandler(string eventHandler)
    {
      bool isFetchDataMethod = ScriptEditor.IsFetchDataMethod(eventHandler);
      return new StringBuilder().AppendLine(this.CreateMethodDeclaration(eventHandler, isFetchDataMethod)).AppendLine(this.CreateMethodBody(eventHandler, isFetchDataMethod)).AppendLine().ToString();
    }

    private string CreateMethodBody(string eventHandler, bool isFetchData)
    {
      StringBuilder stringBuilder = new StringBuilder();
      switch (this._scriptLanguage)
      {
        case ScriptEditorLanguage.CSharp:
          stringBuilder.AppendLine("{");
          stringBuilder.AppendLine("\t" + (isFetchData ? "return eof;" : string.Empty));
          stringBuilder.AppendLine("}");
          break;
        case ScriptEditorLanguage.VbNet:
          // VB has no opening brace; a FetchData function assigns its result to its own name, e.g.
          // "ActiveReport_FetchData = EOF", then ends with "End Function".
          stringBuilder.AppendLine("\t" + (isFetchData ? eventHandler + " = EOF" : string.Empty));
          stringBuilder.AppendLine("End " + (isFetchData ? "Function" : "Sub"));
          break;
        default:
          throw new InvalidOperationException("Don't know how to create body for language " + this._scriptLanguage.ToString());
      }
      return stringBuilder.ToString();
    }

    private static bool IsFetchDataMethod(string eventHandler)
    {
      // Case-sensitive suffix check: "ActiveReport_FetchData" is true, "Detail_Format" is false.
      return eventHandler.EndsWith("FetchData");
    }

    private string CreateMethodDeclaration(string eventHandler, bool isFetchData)
    {
      switch (this._scriptLanguage)
      {
        case ScriptEditorLanguage.CSharp:
          // Example: "public bool ActiveReport_FetchData(bool eof)" for FetchData, otherwise
          // "public void Detail_Format()". Navigate also searches for this exact text.
          return string.Format("public {0} {1}({2})", (object) (isFetchData ? "bool" : "void"), (object) eventHandler, (object) (isFetchData ? "bool eof" : string.Empty));
        case ScriptEditorLanguage.VbNet:
          // VB subs get no parentheses, e.g. "Sub Detail_Format"; FetchData becomes a Boolean
          // Function taking EOF.
          return string.Format("{0} {1}{2}", (object) (isFetchData ? "Function" : "Sub"), (object) eventHandler, (object) (isFetchData ? "(ByVal EOF as Boolean) as Boolean" : string.Empty));
        default:
          throw new InvalidOperationException("Don't know how to create method declaration for language " + this._scriptLanguage.ToString());
      }
    }

    private void InitializeComponent()
    {
      this.components = (IContainer) new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(ScriptEditor));
      this.seScript = new SyntaxEdit(this.components);
      this.tsScript = new TextSource2(this.components);
      this.lblObject = new Label();
      this.cmbObject = new ComboBox();
      this.lblEvent = new Label();
      this.cmbEvent = new ComboBox();
      this.tableLayoutPanel1 = new TableLayoutPanel();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      resources.ApplyResources((object) this.seScript, "seScript");
      this.seScript.BackColor = SystemColors.Window;
      this.seScript.BorderStyle = EditBorderStyle.System;
      this.tableLayoutPanel1.SetColumnSpan((Control) this.seScript, 5);
      this.seScript.Cursor = Cursors.IBeam;
      this.seScript.Gutter.Options = GutterOptions.PaintLineNumbers | GutterOptions.PaintLinesOnGutter | GutterOptions.PaintBookMarks | GutterOptions.PaintLineModificators | GutterOptions.SelectLineOnClick;
      this.seScript.Name = "seScript";
      this.seScript.Outlining.AllowOutlining = true;
      this.seScript.Scrolling.ScrollBars = RichTextBoxScrollBars.Both;
      this.seScript.Source = (ITextSource) this.tsScript;
      this.seScript.WordWrap = false;
      this.seScript.TextChanged += new EventHandler(this.seScript_TextChanged);
      resources.ApplyResources((object) this.lblObject, "lblObject");
      this.lblObject.Name = "lblObject";
      this.cmbObject.DropDownStyle = ComboBoxStyle.DropDownList;
      this.cmbObject.FormattingEnabled = true;
      resources.ApplyResources((object) this.cmbObject, "cmbObject");
      this.cmbObject.Name = "cmbObject";
      this.cmbObject.SelectedIndexChanged += new EventHandler(this.cmbObject_SelectedIndexChanged);
      resources.ApplyResources((object) this.lblEvent, "lblEvent");
      this.lblEvent.Name = "lblEvent";
      this.cmbEvent.DropDownStyle = ComboBoxStyle.DropDownList;
      this.cmbEvent.FormattingEnabled = true;
      resources.ApplyResources((object) this.cmbEvent, "cmbEvent");
      this.cmbEvent.Name = "cmbEvent";
      this.cmbEvent.SelectedIndexChanged += new EventHandler(this.cmbEvent_SelectedIndexChanged);
      resources.ApplyResources((object) this.tableLayoutPanel1, "tableLayoutPanel1");
      this.tableLayoutPanel1.Controls.Add((Control) this.lblObject, 0, 0);
      this.tableLayoutPanel1.Controls.Add((Control) this.seScript, 0, 1);
      this.tableLayoutPanel1.Controls.Add((Control) this.cmbEvent, 3, 0);
      this.tableLayoutPanel1.Controls.Add((Control) this.cmbObject, 1, 0);
      this.tableLayoutPanel1.Controls.Add((Control) this.lblEvent, 2, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.Controls.Add((Control) this.tableLayoutPanel1);
      this.Name = "ScriptEditor";
      resources.ApplyResources((object) this, "$this");
      this.Enter += new EventHandler(this.OnEnter);
      this.Leave += new EventHandler(this.OnLeave);
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Hiding the selector row lets the editor fill the whole control; showing it returns the
    /// editor to its table cell.
    /// </summary>
    public void SetComboBoxesVisibility(bool visible)
    {
      this.cmbEvent.Visible = visible;
      this.cmbObject.Visible = visible;
      this.lblObject.Visible = visible;
      this.lblEvent.Visible = visible;
      if (visible)
        this.seScript.Dock = DockStyle.None;
      else
        this.seScript.Dock = DockStyle.Fill;
    }

    private void cmbObject_SelectedIndexChanged(object sender, EventArgs e)
    {
      string objectName = (string) this.cmbObject.SelectedItem;
      if (objectName == null)
        return;
      // The event list is rebuilt for the chosen object and left unselected, so navigation waits
      // for an explicit event choice.
      this.cmbEvent.Items.Clear();
      if (ScriptEditor.DEFAULT_OBJECTS[0].Equals(objectName))
        this.cmbEvent.Items.AddRange((object[]) ScriptEditor.REPORT_EVENTS);
      else
        this.cmbEvent.Items.AddRange((object[]) ScriptEditor.SECTION_EVENTS);
      this.cmbEvent.SelectedIndex = -1;
    }

    private void cmbEvent_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.Navigate((string) this.cmbObject.SelectedItem, (string) this.cmbEvent.SelectedItem);
    }

    private void seScript_TextChanged(object sender, EventArgs e)
    {
      // Skips text set by code and edits made while no report is attached.
      if (this._isScriptChangedFromOutside || this._report == null)
        return;
      IARDesignerService arDesignerService = this.EUDService;
      // The service gets both the report's old script and the new text before the report is
      // updated.
      if (arDesignerService != null)
        arDesignerService.OnScriptChanged(this._report.Script, this.tsScript.Text);
      DesignerTransaction designerTransaction = (DesignerTransaction) null;
      try
      {
        if (this._reportDesignerMain != null && this._reportDesignerMain.DesignerHost != null)
          designerTransaction = this._reportDesignerMain.DesignerHost.CreateTransaction("ScriptEditing");
        if (designerTransaction != null)
        {
          // Caret positions are stored before and after the Script change, when the report exposes
          // these properties, so undo and redo can restore the caret.
          PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties((object) this._report)["ScriptEditorPositionForUndo"];
          if (propertyDescriptor != null)
            propertyDescriptor.SetValue((object) this._report, (object) this.tsScript.Position);
        }
        PropertyDescriptor scriptDescriptor = TypeDescriptor.GetProperties((object) this._report)["Script"];
        if (scriptDescriptor != null)
          scriptDescriptor.SetValue((object) this._report, (object) this.tsScript.Text);
        if (designerTransaction != null)
        {
          PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties((object) this._report)["ScriptEditorPositionForRedo"];
          if (propertyDescriptor != null)
            propertyDescriptor.SetValue((object) this._report, (object) this.tsScript.Position);
        }
      }
      catch (Exception ex)
      {
        this._reportDesignerMain.UISerivce.ShowError(ex);
        bool scriptChangedFromOutside = this._isScriptChangedFromOutside;
        // The editor is reverted to the report's current script with the flag raised, so the
        // revert does not re-enter this write-back; the flag's prior value is then restored.
        this._isScriptChangedFromOutside = true;
        this.tsScript.Text = ScriptLineNormalizer.FixScript(this._report.Script);
        this._isScriptChangedFromOutside = scriptChangedFromOutside;
      }
      finally
      {
        if (designerTransaction != null)
          designerTransaction.Commit();
      }
    }

    private void OnEnter(object sender, EventArgs e)
    {
      // Each time focus enters, the editor is reloaded from the report and its modified mark
      // reset.
      if (this._report == null)
        return;
      this.ClearControlElements();
      this.UpdateContent(this._report);
      this.seScript.Modified = false;
      this.seScript.Refresh();
    }

    private void OnLeave(object sender, EventArgs e)
    {
      // The search dialog is closed when focus leaves the control, if it is open.
      if (!this.seScript.SearchDialog.Visible)
        return;
      this.seScript.SearchDialog.Close();
    }

    public void SetPosition(Point point) => this.seScript.Position = point;

    internal SyntaxEdit EditControl
    {
      get
      {
        return this.seScript;
      }
    }

    internal void FOR_TESTS_ONLY_SetScript(string script)
    {
      this.seScript.Text = script;
    }

    /// <summary>
    /// Copies combo box items into a plain array for the test helpers below.
    /// </summary>
    private static object[] ToArray(ComboBox.ObjectCollection ob)
    {
      object[] array = new object[ob.Count];
      ob.CopyTo(array, 0);
      return array;
    }

    internal object[] FOR_TESTS_ONLY_GetCmbObjectValues()
    {
      return ScriptEditor.ToArray(this.cmbObject.Items);
    }

    internal object[] FOR_TESTS_ONLY_GetCmbEventsValues()
    {
      return ScriptEditor.ToArray(this.cmbEvent.Items);
    }

    internal void CodeCompletionTest(int completionType, Point start, Point end, bool t)
    {
      // The integer is cast directly to CodeCompletionType.
      CodeCompletionRequest request = new CodeCompletionRequest() { 
        CompletionType = (CodeCompletionType) completionType,
        StartPosition = start,
        EndPosition = end,
        NeedReparse = t
       };
      this.EditControl.CodeCompletion(request);
    }
  }
}
