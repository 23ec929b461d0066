/*
 * Hosts a syntax-highlighting script editor for a section report, with an object combo box and an
 * event combo box above it. Assigning Report loads the report's script, language and section
 * names, and picking an event jumps to its handler or appends a new stub. User edits are written
 * back to the report's Script property inside a designer transaction. The
 * _isScriptChangedFromOutside flag is raised around every programmatic text change so those
 * changes are not echoed back to the report. Each reparse turns the parser's syntax errors into
 * exceptions and reports them through the designer service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.Editor;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using VelneNo.Common;
using VelneNo.Editor.TextSource;
using VelneNo.Syntax;
using VelneNo.Syntax.Parsers;
using VelneNo.Editor;
using VelneNo.Syntax.Lexer;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;
using System.ComponentModel.Design;
using System.Linq.Expressions;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Editor
{
    using Label = System.Windows.Forms.Label;
	internal class ScriptEditorControl : UserControl, IIconicControl, IColorableControl, IScriptEditor
	{
		private const SyntaxOptions PARSER_OPTIONS = (SyntaxOptions)463;
		internal static readonly string[] DEFAULT_OBJECTS = new string[] { "ActiveReport" };
		internal static readonly string[] REPORT_EVENTS = new string[] { "ReportStart", "ReportEnd", "PageStart", "PageEnd", "DataInitialize", "FetchData", "NoData" };
		internal static readonly string[] SECTION_EVENTS = new string[] { "Format", "BeforePrint", "AfterPrint" };
		private IContainer components;
		private IARDesignerService _endUserDesignerService;
		private SectionReport _report;
		private ReportDesignerMainControl _reportDesignerMain;
		private ScriptEditorLanguage _scriptLanguage;
		private SyntaxEdit seScript;
		private Label lblObject;
		private ComboBox cmbObject;
		private Label lblEvent;
		private ComboBox cmbEvent;
		private TextSource tsScript;
		private FlowLayoutPanel flowLayoutObject;
		private FlowLayoutPanel flowLayoutEvent;
		private PictureBox _objectPictire;
		private PictureBox _eventPictire;
		private TableLayoutPanel tableLayoutPanel1;
		/// <summary>
		/// Starts true so text loaded during construction is never pushed to a report;
		/// seScript_TextChanged ignores edits while it is set.
		/// </summary>
		private bool _isScriptChangedFromOutside = true;
		/// <summary>
		/// Remembers the last window handle so icon setup in OnHandleCreated runs once per handle,
		/// even if the handle is recreated.
		/// </summary>
		private IntPtr _lastHandle = IntPtr.Zero;
		private int _iconSize = 16; //default small size for toolbox icons

		public ScriptEditorControl()
		{
			// Localization runs before InitializeComponent and LocalizeComponent so the resource
			// strings they read match the UI culture.
			StringConsts.Localize(Thread.CurrentThread.CurrentUICulture);
			InitializeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;
			LocalizeComponent();

			// The lexer is built from the current _scriptLanguage value and is the same object
			// later cast to IReportScriptParser and ISyntaxParser.
			seScript.Lexer = (ILexer)CreateSyntaxParser(_scriptLanguage);
			tsScript.Text = string.Empty;

			(seScript as Control).ContextMenuStrip = new ContextMenuStrip
			{
				Renderer = ColorableToolStrip.Instance,
				Font = DefaultFontFactory.ApplicationDefaultFont
			};
			(seScript as Control).ContextMenuStrip.Opening += ContextMenuStrip_Opening;
		}

		private void LocalizeComponent()
		{
			lblObject.Text = Dialogs.Resources.lblObject_Text;
			lblEvent.Text = Dialogs.Resources.lblEvent_Text;
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			if (Handle == _lastHandle)
				return;
			_lastHandle = Handle;
			if (!DesignMode)
			{
				// Scales the 16-pixel base size by DPI; for example, a factor of 1.5 gives 24, and
				// the nearest image of that size is picked.
				_iconSize = (int)(16 * DpiScaling.GetScaleFactor(this));
				_objectPictire.Image = DesignerIconSet.IconRpxScriptObjects.GetNearestImage(_iconSize);
				_eventPictire.Image = DesignerIconSet.IconRpxScriptEvents.GetNearestImage(_iconSize);
			}
			InvertImages();
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }

		/// <summary>
		/// Replaces both icons with recoloured copies made from fresh bitmaps, then disposes the
		/// previous images once they are no longer shown.
		/// </summary>
		protected void InvertImages()
		{
			if (InvertIcon == null)
				return;
			var oldObjektImage = _objectPictire.Image;
			var oldEventImage = _eventPictire.Image;
			_objectPictire.Image = InvertIcon(new Bitmap(DesignerIconSet.IconRpxScriptObjects.GetNearestImage(_iconSize)), _objectPictire.BackColor);
			_eventPictire.Image = InvertIcon(new Bitmap(DesignerIconSet.IconRpxScriptEvents.GetNearestImage(_iconSize)), _eventPictire.BackColor);
			oldObjektImage?.Dispose();
			oldEventImage?.Dispose();
		}

		private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			if (_report == null)
				return;

            // Shows the designer's script editor command menu at the current mouse position; the
            // service comes from the report's site, so this needs a sited report.
            var menuService = _report.Site.GetService(typeof(IMenuCommandService)) as IMenuCommandService;
            menuService.ShowContextMenu(ARMenuCommands.SelectedScriptEditorMenu, Control.MousePosition.X, Control.MousePosition.Y);
		}

		public IEnumerable<ColorableElement> GetElements()
		{
			if (seScript == null)
				return Enumerable.Empty<ColorableElement>();
			// Getting the elements also removes the editor border as a side effect.
			seScript.BorderStyle = EditBorderStyle.None;
			return new[]
			{
				new ColorableElement {
					ControlType = ControlType.ScriptEditorLabels,
					ElementType = ElementType.Foreground,
					ApplyColor = (color => lblObject.ForeColor = lblEvent.ForeColor = color)
				},
				new ColorableElement {
					ControlType = ControlType.ScriptEditorCombos,
					ElementType = ElementType.Background,
					ApplyColor = (color => cmbObject.BackColor = cmbEvent.BackColor = color)
				},
				new ColorableElement {
					ControlType = ControlType.ScriptEditorCombos,
					ElementType = ElementType.Foreground,
					ApplyColor = (color => cmbObject.ForeColor = cmbEvent.ForeColor = color)
				},
				new ColorableElement {
					ControlType = ControlType.SyntaxEdit,
					ElementType = ElementType.Background,
					ApplyColor = color => BackColor = seScript.Gutter.BrushColor = color
				},
				new ColorableElement {
					ControlType = ControlType.SyntaxEdit,
					ElementType = ElementType.Foreground,
					ApplyColor = color => seScript.Gutter.LineNumbersForeColor = color
				}
			};
		}

		public IEnumerable<IColorableControl> GetChildControls()
		{
			return Enumerable.Empty<IColorableControl>();
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Action<IColorableControl> ReApplyColors { get; set; }

		/// <summary>
		/// The lexer is always one of the parsers made by CreateSyntaxParser, which is why it can
		/// be cast to the report script parser interface.
		/// </summary>
		internal IReportScriptParser ScriptParser
		{
			get { return (IReportScriptParser)seScript.Lexer; }
		}

		/// <summary>
		/// Looked up lazily from the report's site and cached once found; needs _report to be set.
		/// parser_TextReparsed reads the field directly, so errors are only reported after this
		/// getter has run once.
		/// </summary>
		private IARDesignerService EUDService
		{
			get
			{
				if (_endUserDesignerService == null)
				{
					_endUserDesignerService = _report.Site.GetService(typeof(IARDesignerService)) as IARDesignerService;
				}
				return _endUserDesignerService;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal ReportDesignerMainControl ReportDesignerMain
		{
			set { _reportDesignerMain = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal SectionReport Report
		{
			set
			{
				// The flag is raised for the whole reload and lowered in finally, so text changes
				// made while loading never write back to a report.
				_isScriptChangedFromOutside = true;
				try
				{
					if (value == null)
					{
						ClearContent();
					}
					else
					{
						UpdateContent(value);
					}
					// _report is assigned only after UpdateContent, so the language refresh inside
					// UpdateContent still sees the previous report; the explicit refresh there and
					// here supplies the new one.
					_report = value;
					ScriptParser.RefreshReportObjects(_report);
				}
				finally
				{
					_isScriptChangedFromOutside = false;
				}
			}
		}

		[DefaultValue(ScriptEditorLanguage.CSharp)]
		[Description("Get or set script language")]
		internal ScriptEditorLanguage ScriptLanguage
		{
			get
			{
				return _scriptLanguage;
			}
			set
			{
				// for reset all
				ScriptParser.RefreshReportObjects(null);
				if (value != _scriptLanguage)
				{
					seScript.Lexer = (ILexer)CreateSyntaxParser(value);
					_scriptLanguage = value;
				}
				ScriptParser.RefreshReportObjects(_report);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal string Script
		{
			get
			{
				return tsScript.Text;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				_isScriptChangedFromOutside = true;
				// The text is normalized by FixScript, then the lexer is updated so the syntax
				// tree matches the new text before the flag is lowered.
				tsScript.Text = ScriptFormatter.FixScript(value);
				tsScript.Lexer.Update();
				_isScriptChangedFromOutside = false;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal Point EditorPosition
		{
			set
			{
				tsScript.Position = value;
			}
		}

		public void Navigate(string fullEventHandlerName)
		{
			// Searches the parsed syntax tree first; if no node matches, falls back to a plain
			// text search for the declaration this control would generate.
			var handlerDeclaration = FindEventHandlerNode(fullEventHandlerName);
			var position = Point.Empty;
			if (handlerDeclaration == null)
			{
				var declaration = CreateMethodDeclaration(fullEventHandlerName, IsFetchDataMethod(fullEventHandlerName));
				int foundLength = 0;
				Match regex_match = null;
				if (!seScript.Find(declaration, (SearchOptions)99, null, ref position, ref foundLength, ref regex_match))
				{
					// Neither search found the handler, so a new stub is appended and the caret
					// goes to column 0 of the row five before the new line count.
					tsScript.Text += CreateEventHandler(fullEventHandlerName);
					position = new Point(0, tsScript.Lines.Count - 5);
				}
			}
			else
			{
				position = handlerDeclaration.Position;
				if (handlerDeclaration.HasAttributes)
				{
					// The attribute indexes differ by language; the caret goes to the midpoint of
					// the two positions. For example, start (10,4) and end (20,4) give X =
					// (int)(30.5/2) = 15 and Y = (int)(8.5/2) = 4.
					var nameStartPosition = handlerDeclaration.Attributes[_scriptLanguage == ScriptEditorLanguage.CSharp ? 3 : 1].Position;
					var nameEndPosition = handlerDeclaration.Attributes[_scriptLanguage == ScriptEditorLanguage.CSharp ? 4 : 2].Position;
					position.X = (int)((nameStartPosition.X + nameEndPosition.X + 0.5) / 2);
					position.Y = (int)((nameStartPosition.Y + nameEndPosition.Y + 0.5) / 2);
				}
			}
			seScript.Position = position;
			seScript.UpdateCaret();
			seScript.Refresh();
		}

		public void Navigate(string objectName, string eventName)
		{
			string fullHandlerName = string.Format("{0}_{1}", objectName, eventName);
			Navigate(fullHandlerName);
		}

		public bool CanCopy()
		{
			// With no selection, null != 0 is true but the ?? false branch yields false, so
			// copying needs a non-empty selection that allows copy.
			return seScript.Selection?.SelectionLength != 0 && (seScript.Selection?.CanCopy() ?? false);
		}

		public bool CanCut()
		{
			return seScript.Selection?.SelectionLength != 0 && (seScript.Selection?.CanCut() ?? false);
		}

		public bool CanPaste()
		{
			// Unlike copy and cut, a missing selection counts as pasteable.
			return seScript.Selection == null || seScript.Selection.CanPaste();
		}

		public bool CanDelete()
		{
			return seScript.Selection != null && seScript.Selection.SelectionLength != 0;
		}

		public void CutSelected()
		{
			if (CanCut())
				seScript.Selection.Cut();
		}

		public void CopySelected()
		{
			if (CanCopy())
				seScript.Selection.Copy();
		}

		public void Paste()
		{
			seScript.Selection.Paste();
		}

		public void DeleteSelected()
		{
			if (CanDelete())
				seScript.Selection.Delete();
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

		/// <summary>
		/// Only C# and VB.NET are supported; each new parser gets the shared options and reports
		/// every reparse back to parser_TextReparsed.
		/// </summary>
		private SyntaxParser CreateSyntaxParser(ScriptEditorLanguage language)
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
					throw new InvalidOperationException("Don't know which parser use for language " + _scriptLanguage.ToString());
			}
			parser.Options = PARSER_OPTIONS;
			parser.TextReparsed += parser_TextReparsed;
			return parser;
		}

		private void parser_TextReparsed(object sender, EventArgs e)
		{
			// Errors are collected from the whole tree after each reparse and sent as a complete
			// list, replacing what was reported before.
			var parser = (NetSyntaxParser)sender;
			if (_endUserDesignerService != null)
			{
				var errors = new List<Exception>();
				CollectErrors(parser.SyntaxTree.Root, errors);
				_endUserDesignerService.OnScriptErrorsChanged(errors.ToArray());
			}
		}

		/// <summary>
		/// Walks the tree depth-first, parent before children. Each error becomes an exception
		/// whose message and Source use a 1-based line; for example, an error at Position.Y 0 gives
		/// Source "Script:1". The raw position is kept in Data under "pos".
		/// </summary>
		private static void CollectErrors(ISyntaxNode node, List<Exception> collector)
		{
			if (node == null)
				return;
			if (node.HasErrors)
			{
				collector.AddRange(Array.ConvertAll(node.Errors,
					error => new Exception(
						string.Format(CommonResources.ScriptEditor_ExceptionMessage, error.Position.Y + 1, error.Name, error.Description)){
						Source = "Script:" + (error.Position.Y + 1)
						, Data = { { "pos", error.Position } }
					}));
			}
			if(node.HasChildren)
			{
				foreach (var child in node.Childs)
				{
					CollectErrors(child, collector);
				}
			}
		}

		private void UpdateContent(SectionReport report)
		{
			// The current selections are saved before the combo boxes are cleared so they can be
			// restored if the new report still has them.
			string oldObject = (string)cmbObject.SelectedItem;
			string oldEvent = (string)cmbEvent.SelectedItem;
			tsScript.Text = ScriptFormatter.FixScript(report.Script);
			// This may replace the lexer via the ScriptLanguage setter, so it runs after the text
			// is loaded and before the final object refresh.
			SetScriptLanguage(report.ScriptLanguage);

			ClearControlElements();
			SetElementsValues(report.Sections);

			// The object is restored before the event because selecting an object refills the
			// event list; restoring an event selection then also calls Navigate through
			// cmbEvent_SelectedIndexChanged.
			if (!string.IsNullOrEmpty(oldObject) && cmbObject.Items.Contains(oldObject))
				cmbObject.SelectedItem = oldObject;
			if (!string.IsNullOrEmpty(oldEvent) && cmbEvent.Items.Contains(oldEvent))
				cmbEvent.SelectedItem = oldEvent;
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

		/// <summary>
		/// The object list is "ActiveReport" followed by each section name in collection order.
		/// </summary>
		private void SetElementsValues(SectionCollection sections)
		{
			cmbObject.Items.AddRange(DEFAULT_OBJECTS);
			foreach (Section section in sections)
			{
				cmbObject.Items.Add(section.Name);
			}
		}

		private void SetScriptLanguage(string lngName)
		{
			// Only these two names choose VB.NET; any other value, including null, falls back to
			// C#.
			if ("VB.NET".Equals(lngName) || "VBScript".Equals(lngName))
				ScriptLanguage = ScriptEditorLanguage.VbNet;
			else
				ScriptLanguage = ScriptEditorLanguage.CSharp;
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
		/// Breadth-first search: each level is checked in full before the next, so the shallowest
		/// match is returned. Returns null when a level has no children left.
		/// </summary>
		private static ISyntaxNode FindFirstNode(IEnumerable<ISyntaxNode> nodes, string nodeName, int nodeType)
		{
			List<ISyntaxNode> nextLevel = new List<ISyntaxNode>();
			foreach (ISyntaxNode item in nodes)
			{
				if (item.Name.Equals(nodeName) && item.NodeType == nodeType)
					return item;

				if (item.HasChildren)
				{
					nextLevel.AddRange(item.Childs);
				}
			}
			return nextLevel.Count == 0 ? null : FindFirstNode(nextLevel, nodeName, nodeType);
		}

		/// <summary>
		/// Starts from the children, so the start node itself is never matched.
		/// </summary>
		private static ISyntaxNode FindFirstNode(ISyntaxNode startNode, string nodeName, int nodeType)
		{
			return startNode.HasChildren ? FindFirstNode(startNode.Childs, nodeName, nodeType) : null;
		}

		private ISyntaxNode FindEventHandlerNode(string name)
		{
			// Looks for a node whose name equals the full handler name, such as "Detail_Format",
			// with node type 17.
			return FindFirstNode(((ISyntaxParser)seScript.Lexer).SyntaxTree.Root, name, 17);
		}

		/// <summary>
		/// The stub is the declaration line, the body, and one blank line; for example, C#
		/// "Detail_Format" yields "public void Detail_Format()" followed by braces around an empty
		/// tab-indented line.
		/// </summary>
		internal string CreateEventHandler(string name)
		{
			bool isFetchDataMethod = IsFetchDataMethod(name);
			return new StringBuilder()
				.AppendLine(CreateMethodDeclaration(name, isFetchDataMethod))
				.AppendLine(CreateMethodBody(name, isFetchDataMethod))
				.AppendLine()
				.ToString();
		}

		private string CreateMethodBody(string name, bool isFetchDataMethod)
		{
			var sb = new StringBuilder();
			switch (_scriptLanguage)
			{
				case ScriptEditorLanguage.CSharp:
					sb.AppendLine("{");
					// A FetchData handler must return a bool, so its stub returns the eof argument
					// unchanged.
					sb.AppendLine("\t" + (isFetchDataMethod ? "return eof;" : string.Empty));
					sb.AppendLine("}");
					break;
				case ScriptEditorLanguage.VbNet:
					// VB returns a value by assigning to the function name, so the FetchData stub
					// assigns EOF to it.
					sb.AppendLine("\t" + (isFetchDataMethod ? name + " = EOF" : string.Empty));
					sb.AppendLine("End " + (isFetchDataMethod ? "Function" : "Sub"));
					break;
				default:
					throw new InvalidOperationException("Don't know how to create body for language " + _scriptLanguage.ToString());
			}
			return sb.ToString();
		}

		private static bool IsFetchDataMethod(string methodFullName)
		{
			// Any name ending in "FetchData" counts, whatever object prefix it has.
			return methodFullName.EndsWith("FetchData");
		}

		private string CreateMethodDeclaration(string methodName, bool isFetchDataMethod)
		{
			switch (_scriptLanguage)
			{
				case ScriptEditorLanguage.CSharp:
					// For example, "ActiveReport_FetchData" gives "public bool
					// ActiveReport_FetchData(bool eof)", and "Detail_Format" gives "public void
					// Detail_Format()". Navigate also searches for this exact text, so both must
					// stay in step.
					return string.Format("public {0} {1}({2})", isFetchDataMethod ? "bool" : "void", methodName, isFetchDataMethod ? "bool eof" : string.Empty);
				case ScriptEditorLanguage.VbNet:
					return string.Format("{0} {1}{2}", isFetchDataMethod ? "Function" : "Sub", methodName, isFetchDataMethod ? "(ByVal EOF as Boolean) as Boolean" : string.Empty);
				default:
					throw new InvalidOperationException("Don't know how to create method declaration for language " + _scriptLanguage.ToString());
			}
		}

		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScriptEditorControl));
            this.seScript = new VelneNo.Editor.SyntaxEdit(this.components);
            this.tsScript = new VelneNo.Editor.TextSource.TextSource(this.components);
            this.flowLayoutObject = new System.Windows.Forms.FlowLayoutPanel();
            this.flowLayoutEvent = new System.Windows.Forms.FlowLayoutPanel();
            this._objectPictire = new System.Windows.Forms.PictureBox();
            this._eventPictire = new System.Windows.Forms.PictureBox();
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
            this.seScript.BorderStyle = ((VelneNo.Common.EditBorderStyle)(3));
            this.tableLayoutPanel1.SetColumnSpan(this.seScript, 5);
            this.seScript.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.seScript.Gutter.Options = ((VelneNo.Editor.GutterOptions)(91));
            this.seScript.Name = "seScript";
            this.seScript.Outlining.AllowOutlining = true;
            this.seScript.Scrolling.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Both;
            this.seScript.Source = this.tsScript;
            this.seScript.WordWrap = false;
            this.seScript.TextChanged += new System.EventHandler(this.seScript_TextChanged);
            // 
            // _objectPictire
            // 
            resources.ApplyResources(this._objectPictire, "_objectPictire");
            this._objectPictire.Size = new System.Drawing.Size(16, 16);
            // 
            // lblObject
            // 
            resources.ApplyResources(this.lblObject, "lblObject");
            this.lblObject.Name = "lblObject";
            // 
            // flowLayoutObject
            // 
            resources.ApplyResources(this.flowLayoutObject, "flowLayoutPanel");
            this.flowLayoutObject.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            this.flowLayoutObject.AutoSize = true;
            this.flowLayoutObject.WrapContents = false;
            this.flowLayoutObject.AutoScroll = true;
            this.flowLayoutObject.Dock = System.Windows.Forms.DockStyle.Right;
            this.flowLayoutObject.Margin = new System.Windows.Forms.Padding(30, 0, 3, 0);
            this.flowLayoutObject.Controls.Add(this._objectPictire);
            this.flowLayoutObject.Controls.Add(this.lblObject);
            // 
            // cmbObject
            // 
            this.cmbObject.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbObject.FormattingEnabled = true;
            resources.ApplyResources(this.cmbObject, "cmbObject");
            this.cmbObject.Name = "cmbObject";
            this.cmbObject.SelectedIndexChanged += new System.EventHandler(this.cmbObject_SelectedIndexChanged);
            // 
            // _eventPictire
            // 
            resources.ApplyResources(this._eventPictire, "_eventPictire");
            this._eventPictire.Size = new System.Drawing.Size(16, 16);
            // 
            // lblEvent
            // 
            resources.ApplyResources(this.lblEvent, "lblEvent");
            this.lblEvent.Name = "lblEvent";
            // 
            // flowLayoutEvent
            // 
            resources.ApplyResources(this.flowLayoutEvent, "flowLayoutEvent");
            this.flowLayoutEvent.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            this.flowLayoutEvent.AutoSize = true;
            this.flowLayoutEvent.WrapContents = false;
            this.flowLayoutEvent.AutoScroll = true;
            this.flowLayoutEvent.Margin = new System.Windows.Forms.Padding(30, 0, 3, 0);
            this.flowLayoutEvent.Dock = System.Windows.Forms.DockStyle.Right;
            this.flowLayoutEvent.Controls.Add(this._eventPictire);
            this.flowLayoutEvent.Controls.Add(this.lblEvent);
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
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutObject, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.seScript, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.cmbEvent, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.cmbObject, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutEvent, 2, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // ScriptEditorControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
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
    /// Hides only the labels and combo boxes; the icon panels stay. The editor fills the control
    /// when the combo boxes are hidden.
    /// </summary>
    public void SetComboBoxesVisibility(bool visible)
		{
			cmbEvent.Visible = visible;
			cmbObject.Visible = visible;
			lblObject.Visible = visible;
			lblEvent.Visible = visible;
			if (visible)
			{
				seScript.Dock = DockStyle.None;
			}
			else
			{
				seScript.Dock = DockStyle.Fill;
			}
		}

		private void cmbObject_SelectedIndexChanged(object sender, EventArgs e)
		{
			string item = (string)cmbObject.SelectedItem;
			if (item != null)
			{
				cmbEvent.Items.Clear();

				// "ActiveReport" gets report-level events and every other entry, which is a
				// section name, gets section events.
				if (DEFAULT_OBJECTS[0].Equals(item))
				{
					cmbEvent.Items.AddRange(REPORT_EVENTS);
				}
				else
				{
					cmbEvent.Items.AddRange(SECTION_EVENTS);
				}

				// The event selection is cleared so the user must pick an event before Navigate
				// runs.
				cmbEvent.SelectedIndex = -1;
			}
		}

		private void cmbEvent_SelectedIndexChanged(object sender, EventArgs e)
		{
			Navigate((string)cmbObject.SelectedItem, (string)cmbEvent.SelectedItem);
		}

		private void seScript_TextChanged(object sender, EventArgs e)
		{
			// Skips text set by the control itself and edits made while no report is loaded.
			if (_isScriptChangedFromOutside || _report == null)
				return;

			if(EUDService != null)
			{
				// Passed before the Script property is updated, so the report still holds the old
				// script here.
				EUDService.OnScriptChanged(_report.Script, tsScript.Text);
			}

			DesignerTransaction designerTransaction = null;

			try
			{
				if (_reportDesignerMain != null && _reportDesignerMain.DesignerHost != null)
				{
					// The transaction groups caret positions and the script change into one
					// designer undo unit when a designer host is present.
					designerTransaction = _reportDesignerMain.DesignerHost.CreateTransaction("ScriptEditing");
				}
				PropertyDescriptor scriptPosition;
				if (designerTransaction != null)
				{
					// The undo position is stored before Script changes and the redo position
					// after, so undo and redo can each restore the caret.
					scriptPosition = TypeDescriptor.GetProperties(_report)["ScriptEditorPositionForUndo"];
					scriptPosition?.SetValue(_report, tsScript.Position);
				}
				var prop = TypeDescriptor.GetProperties(_report)["Script"];
				// Setting the value through the property descriptor, not directly, lets
				// design-time change tracking see the edit inside the transaction.
				prop?.SetValue(_report, tsScript.Text);
				if (designerTransaction != null)
				{
					scriptPosition = TypeDescriptor.GetProperties(_report)["ScriptEditorPositionForRedo"];
					scriptPosition?.SetValue(_report, tsScript.Position);
				}
			}
			catch (Exception ex)
			{
				// When the write fails, the error is shown and the editor reverts to the report's
				// script, with the flag raised so the revert is not written back.
				_reportDesignerMain.UISerivce.ShowError(ex);
				var oldReopenScriptInEditor = _isScriptChangedFromOutside;
				_isScriptChangedFromOutside = true;
				tsScript.Text = ScriptFormatter.FixScript(_report.Script);
				_isScriptChangedFromOutside = oldReopenScriptInEditor;
			}
			finally
			{
				// Committed in every case, including after a reverted edit.
				designerTransaction?.Commit();
			}
		}

		private void OnEnter(object sender, EventArgs e)
		{
			// Reloads when the report's script was changed elsewhere while the editor did not have
			// focus, then clears the modified mark.
			if(_report != null && !string.Equals(_report.Script, tsScript.Text))
			{
				UpdateContent(_report);
				seScript.Modified = false;
				seScript.Refresh();
			}
		}

		private void OnLeave(object sender, EventArgs e)
		{
			// Closes the editor's search dialog when focus leaves the control.
			if(seScript.SearchDialog.Visible)
			{
				seScript.SearchDialog.Close();
			}
		}

		public void SetPosition(Point p)
		{
			seScript.Position = p;
		}

		internal SyntaxEdit EditControl
		{
			get
			{
				return seScript;
			}
		}

		string[] IScriptEditor.DEFAULT_OBJECTS => DEFAULT_OBJECTS;

		string[] IScriptEditor.REPORT_EVENTS => REPORT_EVENTS;

		string[] IScriptEditor.SECTION_EVENTS => SECTION_EVENTS;

		internal void FOR_TESTS_ONLY_SetScript(string script)
		{
			this.seScript.Text = script;
		}

		/// <summary>
		/// Copies the combo box items into a fresh array, so later changes to the combo box do not
		/// affect the result.
		/// </summary>
		private static object[] ToArray(System.Windows.Forms.ComboBox.ObjectCollection collection)
		{
			var retArray = new object[collection.Count];
			collection.CopyTo(retArray, 0);
			return retArray;
		}

		internal object[] FOR_TESTS_ONLY_GetCmbObjectValues()
		{
			return ToArray(cmbObject.Items);
		}

		internal object[] FOR_TESTS_ONLY_GetCmbEventsValues()
		{
			return ToArray(cmbEvent.Items);
		}

		internal void CodeCompletionTest(int i, Point startPoint, Point endPoint, bool needParse)
		{
			// The integer is cast directly to CodeCompletionType, so it must be a value defined by
			// that enum.
			CodeCompletionArgs args = new CodeCompletionArgs()
			{
				CompletionType = (CodeCompletionType)i,
				StartPosition = startPoint,
				EndPosition = endPoint,
				NeedReparse = needParse,

			};

			this.EditControl.CodeCompletion(args);

		}

		public void SetupEditor()
		{
			// Docks, shows and focuses the control, and removes both borders so it can sit inside
			// a host panel.
			Dock = DockStyle.Fill;
			this.Visible = true;
			EditControl.BorderStyle = EditBorderStyle.None;
			BorderStyle = BorderStyle.None;
			EditControl.Gutter.PenColor = Color.LightGray;
			Focus();
		}

		public void SubscribeToSelectionChanged(EventHandler handler)
		{
			EditControl.SelectionChanged += handler;
		}

		public void SubscribeToTextChanged(EventHandler handler)
		{
			this.EditControl.TextChanged += handler;
		}
	}
}
