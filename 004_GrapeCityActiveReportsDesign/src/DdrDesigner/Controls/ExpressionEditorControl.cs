/*
 * Hosts a Windows Forms editor for report expressions: a tree of insertable items on the left,
 * three buttons in the middle and the expression text box on the right, with a three-row help grid
 * below. One of the Initialize overloads fills the tree from the report behind a designer host,
 * from a property context or from a single data set, then builds the help table. Selecting a tree
 * node stores its ExpressionNodeInfo in _nodeInfo, enables the buttons when the node carries a
 * value, and refreshes the help rows from the node or from culture resources. The buttons or a
 * double-click then append, insert or replace text, and callers read the result through
 * Expression.
 */
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Dashboard.Design.Properties;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using DataRow = System.Data.DataRow;
using ReportParameter = GrapeCity.ActiveReports.PageReportModel.ReportParameter;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;
using DataSet = GrapeCity.ActiveReports.PageReportModel.DataSet;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Controls
{
    using Container = System.ComponentModel.Container;
  internal sealed partial class ExpressionEditorControl : UserControl
  {
    private SplitContainer splitContainer;
    private TableLayoutPanel tableLayoutPanel;
    private FlowLayoutPanel pnlButtonbar;
    private DataGridView exprHelp;
    private TreeView tvFields;
    private TextBoxEx tbExpression;
    private Label lblField;
    private Label lblExpression;
    private ButtonEx btnReplace;
    private ButtonEx btnAppend;
    private ButtonEx btnInsert;
    /// <summary>
    /// Height of the help grid at 96 DPI; OnPaint scales it to the current DPI and uses it to place
    /// the splitter.
    /// </summary>
    private const int defaultExprHelpHeightAt96Dpi = 70;
    private const string DefaultExpressionText = "=";
    private const string RichTextBoxNewLine = "\n";
    private readonly Container components;
    private DataTable _exprHelperTable;
    /// <summary>
    /// Info of the last selected tree node that had a tag; AppendText, InsertText and ReplaceText
    /// all read its Value. Before any selection it is default(ExpressionNodeInfo), whose strings
    /// are null, but the buttons stay disabled until a node with a non-empty value is picked.
    /// </summary>
    private ExpressionEditorControl.ExpressionNodeInfo _nodeInfo;
    private PageReport _report;
    private IDataSet _dataSet;
    /// <summary>
    /// String-only entries of the control's resource set, filled by PopulateExpressionHelper;
    /// UpdateExpressionHelper looks up help text here, so PopulateExpressionHelper must run first.
    /// </summary>
    private Dictionary<string, string> _resources;
    private readonly IServiceProvider _serviceProvider;
    private readonly IControlRendering _controlRendering;
    private ReportDesigner _reportDesigner;

    /// <summary>
    /// Matches a whole field reference such as "=Fields!Amount.Value": the group FieldExpression
    /// takes "Fields!Amount.Value" without the leading "=", and FieldName takes "Amount".
    /// FillConstantsNode uses these groups to show a short caption while inserting the full
    /// reference.
    /// </summary>
    public static Regex constantFieldRegex = new Regex("=(?<FieldExpression>Fields\\!(?<FieldName>\\w+)\\.Value)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);

    public ExpressionEditorControl(IServiceProvider serviceProvider)
    {
      _serviceProvider = serviceProvider;
      _controlRendering = new ControlRendering(serviceProvider);
      // The child controls, tbExpression among them, only exist after InitializeComponent, so the
      // Expression assignment below must come after it.
      InitializeComponent();
      Font = DefaultFontFactory.ApplicationDefaultFont;
      Paint += OnPaint;
      Expression = "=";
    }

    private void OnPaint(object sender, PaintEventArgs e)
    {
      // Unsubscribing first makes this run on the first paint only, when the split container has
      // its laid-out height.
      Paint -= OnPaint;
      base.OnPaint(e);
      // Sets the splitter so that the lower panel, which holds the help grid, keeps the DPI-scaled
      // default height and the upper panel takes the rest.
      splitContainer.SplitterDistance = splitContainer.Height - splitContainer.SplitterWidth -
                                        _controlRendering.ScaleToCurrentDpiY(defaultExprHelpHeightAt96Dpi);
    }

    internal void RemoveNode(string name)
    {
      // Searches the whole tree by displayed text and detaches the first match from its parent; a
      // name that is not found is ignored.
      TreeNode treeNode = DesignerUtilities.FindByText(tvFields.Nodes, name);
      if (treeNode is null)
        return;
      treeNode.Parent.Nodes.Remove(treeNode);
    }

    public void Initialize(IDesignerHost designerHost, ICollection constants, string[] expressionNodeFilter = null)
    {
      IDesignerHost host = designerHost;
      if (host == null)
        return;
      _report = host.RootComponent as PageReport;
      _reportDesigner = host.GetDesigner(_report.Report) as ReportDesigner;
      // Without a selection service the method returns before the tree and the help table are
      // built.
      if (!(host.GetService(typeof (ISelectionService)) is ISelectionService service))
        return;
      // The report item drives which data set the Fields node shows and whether a report-part node
      // is added; a selected child element stands in for its parent report item.
      ReportItem source = service.PrimarySelection as ReportItem;
      if (source == null)
      {
        if (service.PrimarySelection is IReportItemChild primarySelection)
          source = primarySelection.Parent;
      }
      PopulateFieldsTree(source, constants, expressionNodeFilter);
      PopulateExpressionHelper();
      // Buttons stay disabled until a node with a non-empty value is selected.
      EnableExpressionButtons(false);
    }

    public void Initialize(ITypeDescriptorContext context)
    {
      if (context == null)
        throw new ArgumentNullException(nameof (context));
      // The attribute's node names are passed on to PopulateFieldsTree, where matching top-level
      // sections and child nodes are left out.
      ExpressionNodeFilterAttribute nodeFilterAttribute = context.PropertyDescriptor?.Attributes[typeof (ExpressionNodeFilterAttribute)] as ExpressionNodeFilterAttribute;
      ICollection ic = null;
      PropertyDescriptor propertyDescriptor = context.PropertyDescriptor;
      // Standard values of the property's converter become the Constants node, converted to
      // strings with the same converter so each constant is inserted as text.
      if (propertyDescriptor != null && 
        propertyDescriptor.Converter.GetStandardValuesSupported(context))
      {
        ExpressionEditorAttribute attribute = propertyDescriptor.Attributes[typeof (ExpressionEditorAttribute)] as ExpressionEditorAttribute;
        // An ExpressionEditorAttribute with FillConstants false suppresses the constants; no
        // attribute at all means they are filled.
        if (attribute == null || attribute.FillConstants)
          ic = propertyDescriptor.Converter.GetStandardValues(context);
        if (ic != null)
          ic = ic.Cast<object>().Select(x => propertyDescriptor.Converter.ConvertToString(context, x)).ToArray();
      }
      ReportItem reportItem = context.Instance as ReportItem;
      if (reportItem is null)
      {
        // An instance that is not a report item is mapped to one: a child element gives its
        // parent, a CompoundType gives its CustomReportItem, and the later check wins when both
        // apply.
        if (context.Instance is IReportItemChild instance)
          reportItem = instance.Parent;
        if (context.Instance is CompoundType compoundType)
          reportItem = compoundType.CustomReportItem;
      }
      if (!(DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) is IDesignerHost designerHost))
        return;
      _report = designerHost.RootComponent as PageReport;
      _reportDesigner = designerHost.GetDesigner(_report.Report) as ReportDesigner;
      PopulateFieldsTree(reportItem, ic, nodeFilterAttribute?.Nodes);
      PopulateExpressionHelper();
      EnableExpressionButtons(false);
    }

    /// <summary>
    /// Lighter setup used without a designer host: it shows common values, the fields of _dataSet
    /// when set, operations and common functions.
    /// </summary>
    internal void Initialize()
    {
      PopulateFieldsTree();
      PopulateExpressionHelper();
    }

    internal void Initialize(IDataSet dataSet)
    {
      // Must be stored before Initialize, because PopulateFieldsTree adds the Fields node only
      // when _dataSet is set.
      _dataSet = dataSet;
      Initialize();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    private void tvFields_AfterSelect(object sender, TreeViewEventArgs e)
    {
      bool hasValue = false;
      // Nodes without a tag, such as section headers, keep the previous _nodeInfo but leave the
      // buttons disabled.
      if (e.Node.Tag != null)
      {
        _nodeInfo = (ExpressionEditorControl.ExpressionNodeInfo) e.Node.Tag;
        hasValue = _nodeInfo.Value.Length > 0;
      }
      EnableExpressionButtons(hasValue);
      UpdateExpressionHelper();
    }

    private void tvFields_DoubleClick(object sender, EventArgs e)
    {
      TreeNode selectedNode = tvFields.SelectedNode;
      if (selectedNode.Tag == null)
        return;
      _nodeInfo = (ExpressionEditorControl.ExpressionNodeInfo) selectedNode.Tag;
      if (_nodeInfo.Value.Length <= 0)
        return;
      AppendText();
    }

    private void btnReplace_Click(object sender, EventArgs e) => ReplaceText();

    private void btnInsert_Click(object sender, EventArgs e) => InsertText();

    private void btnAppend_Click(object sender, EventArgs e) => AppendText();

    public string Expression
    {
      get => tbExpression.Text;
      set
      {
        // Null or empty text becomes the bare "=" so the box always starts as an expression.
        if (string.IsNullOrEmpty(value))
          value = "=";
        tbExpression.Text = ReplaceNewLineSymbols(value);
        // For the bare "=" the caret is placed after the equals sign, ready for typing.
        if (!(value == "="))
          return;
        tbExpression.SelectionStart = 1;
      }
    }

    /// <summary>
    /// Converts lone "\n" line breaks to Environment.NewLine so the multi-line box shows them as
    /// line breaks. Text that already contains Environment.NewLine is returned unchanged even if it
    /// also has lone "\n", which keeps existing breaks from being doubled.
    /// </summary>
    private static string ReplaceNewLineSymbols(string val)
    {
      if (!val.Contains(Environment.NewLine) && val.Contains("\n"))
        return val.Replace("\n", Environment.NewLine);
      return val;
    }

    /// <summary>
    /// Builds the layout: a horizontal split with a three-column table on top (fields tree 50%,
    /// auto-sized button column, expression box 50%) and the read-only help grid below, which is
    /// disabled so it cannot take focus or selection.
    /// </summary>
    private void InitializeComponent()
    {
      GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.ControlInfo controlInfo = _controlRendering.ControlInfo(typeof (LabelEx));
      DataGridViewCellStyle dataGridViewCellStyle = new DataGridViewCellStyle();
      splitContainer = new SplitContainer();
      tableLayoutPanel = new TableLayoutPanel();
      pnlButtonbar = new FlowLayoutPanel();
      tvFields = new TreeView();
      lblExpression = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.LabelEx(_serviceProvider);
      lblField = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.LabelEx(_serviceProvider);
      btnInsert = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.ButtonEx(_serviceProvider);
      btnAppend = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.ButtonEx(_serviceProvider);
      btnReplace = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.ButtonEx(_serviceProvider);
      tbExpression = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.TextBoxEx(_serviceProvider);
      exprHelp = new DataGridView();
      ((ISupportInitialize) exprHelp).BeginInit();
      SuspendLayout();
      lblExpression.AutoSize = true;
      lblExpression.Name = "lblExpression";
      lblExpression.TabIndex = 1;
      lblExpression.Text = ExpressionEditorResources.ExpressionEditorExpressionText;
      lblExpression.Dock = DockStyle.Top;
      lblField.AutoSize = true;
      lblField.Name = "lblField";
      lblField.TabIndex = 0;
      lblField.Text = ExpressionEditorResources.ExpressionEditorFieldsText;
      lblField.Dock = DockStyle.Top;
      tvFields.Dock = DockStyle.Fill;
      tvFields.Font = controlInfo.Font;
      tvFields.HideSelection = false;
      tvFields.ImageIndex = -1;
      tvFields.Name = "tvFields";
      tvFields.SelectedImageIndex = -1;
      tvFields.TabIndex = 1;
      tvFields.AfterSelect += tvFields_AfterSelect;
      tvFields.DoubleClick += tvFields_DoubleClick;
      tbExpression.Dock = DockStyle.Fill;
      tbExpression.Multiline = true;
      tbExpression.Name = "tbExpression";
      tbExpression.TabIndex = 4;
      tbExpression.Text = "";
      tbExpression.MaxLength = 1000000;
      Size size = new Size(_controlRendering.ScaleToCurrentDpiX(100), _controlRendering.ScaleToCurrentDpiY(24));
      btnInsert.Name = "btnInsert";
      btnInsert.Width = size.Width;
      btnInsert.Height = size.Height;
      btnInsert.TabIndex = 1;
      btnInsert.Text = ExpressionEditorResources.ExpressionEditorInsertButtonText;
      btnInsert.Click += btnInsert_Click;
      btnAppend.Name = "btnAppend";
      btnAppend.Width = size.Width;
      btnAppend.Height = size.Height;
      btnAppend.TabIndex = 2;
      btnAppend.Text = ExpressionEditorResources.ExpressionEditorAppendButtonText;
      btnAppend.Click += btnAppend_Click;
      btnReplace.Name = "btnReplace";
      btnReplace.Width = size.Width;
      btnReplace.Height = size.Height;
      btnReplace.TabIndex = 0;
      btnReplace.Text = ExpressionEditorResources.ExpressionEditorReplaceButtonText;
      btnReplace.Click += btnReplace_Click;
      pnlButtonbar.AutoSize = true;
      pnlButtonbar.Dock = DockStyle.Top;
      pnlButtonbar.FlowDirection = FlowDirection.TopDown;
      pnlButtonbar.Padding = new Padding(0, 8, 0, 0);
      pnlButtonbar.AccessibleName = "pnlButtonbar";
      pnlButtonbar.Controls.AddRange(new Control[3]
      {
        btnInsert,
        btnAppend,
        btnReplace
      });
      tableLayoutPanel.Dock = DockStyle.Fill;
      tableLayoutPanel.Name = "tableLayoutPanel";
      tableLayoutPanel.ColumnCount = 3;
      tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
      tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
      tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
      tableLayoutPanel.RowCount = 2;
      tableLayoutPanel.RowStyles.Add(new RowStyle());
      tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
      tableLayoutPanel.Controls.Add(lblField, 0, 0);
      tableLayoutPanel.Controls.Add(tvFields, 0, 1);
      tableLayoutPanel.Controls.Add(pnlButtonbar, 1, 1);
      tableLayoutPanel.Controls.Add(lblExpression, 2, 0);
      tableLayoutPanel.Controls.Add(tbExpression, 2, 1);
      exprHelp.AllowUserToAddRows = false;
      exprHelp.AllowUserToDeleteRows = false;
      exprHelp.AllowUserToResizeColumns = false;
      exprHelp.AllowUserToResizeRows = false;
      exprHelp.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
      exprHelp.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
      exprHelp.BackgroundColor = SystemColors.Control;
      exprHelp.BorderStyle = System.Windows.Forms.BorderStyle.None;
      exprHelp.CellBorderStyle = DataGridViewCellBorderStyle.None;
      exprHelp.ColumnHeadersVisible = false;
      dataGridViewCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
      dataGridViewCellStyle.BackColor = SystemColors.Control;
      dataGridViewCellStyle.Font = this.Font = controlInfo.Font;
      dataGridViewCellStyle.ForeColor = SystemColors.ControlText;
      dataGridViewCellStyle.SelectionBackColor = SystemColors.Control;
      dataGridViewCellStyle.SelectionForeColor = SystemColors.ControlText;
      dataGridViewCellStyle.WrapMode = DataGridViewTriState.False;
      exprHelp.DefaultCellStyle = dataGridViewCellStyle;
      exprHelp.Dock = DockStyle.Fill;
      exprHelp.Enabled = false;
      exprHelp.Name = "exprHelp";
      exprHelp.RowHeadersVisible = false;
      exprHelp.ScrollBars = ScrollBars.None;
      exprHelp.SelectionMode = DataGridViewSelectionMode.CellSelect;
      exprHelp.ShowEditingIcon = false;
      exprHelp.TabIndex = 0;
      splitContainer.Dock = DockStyle.Fill;
      splitContainer.Name = "splitContainer";
      splitContainer.Orientation = Orientation.Horizontal;
      splitContainer.Panel1.Controls.Add(tableLayoutPanel);
      splitContainer.Panel2.Controls.Add(exprHelp);
      Controls.Add(splitContainer);
      Name = "ExpressionEditor";
      ((ISupportInitialize) exprHelp).EndInit();
      ResumeLayout(false);
    }

    private void EnableExpressionButtons(bool enabled)
    {
      btnAppend.Enabled = enabled;
      btnInsert.Enabled = enabled;
      btnReplace.Enabled = enabled;
    }

    private void AppendText()
    {
      // Appends the value with no separator and moves the caret to the end; for "=1+" and value
      // "2" the text becomes "=1+2".
      tbExpression.AppendText(_nodeInfo.Value);
      tbExpression.SelectionStart = tbExpression.Text.Length;
      tbExpression.Focus();
    }

    private void InsertText()
    {
      // The value is padded with spaces on both sides; with text "=1+", caret 3 and value "2", the
      // text becomes "=1+ 2 " and the caret moves to 6, after the inserted block.
      string str = string.Format(" {0} ", _nodeInfo.Value);
      int selectionStart = tbExpression.SelectionStart;
      string newText = tbExpression.Text.Insert(selectionStart, str);
      tbExpression.Text = newText;
      tbExpression.SelectionStart = selectionStart + str.Length;
      tbExpression.Focus();
    }

    private void ReplaceText()
    {
      // Discards the current text and starts a new expression from the value alone.
      tbExpression.Text = "=" + _nodeInfo.Value;
      tbExpression.SelectionStart = tbExpression.Text.Length;
      tbExpression.Focus();
    }

    private void PopulateFieldsTree(ReportItem reportItem, ICollection constants, string[] filter = null)
    {
      // The node catalog comes from an XML resource whose root holds expressionNode elements,
      // looked up by their name attribute.
      XElement root = XDocument.Parse(CommonResources.ExpressionFields).Root;
      bool showSlicers = this._reportDesigner?.SlicersEnabled ?? false;
      // Each filter entry hides the section whose name it equals; the same filter also removes
      // matching child nodes under Common Functions and Document Map.
      bool showDocumentMap = filter == null || !filter.Contains("Document Map");
      bool showFields = filter == null || !filter.Contains("Fields");
      bool showDataSets = filter == null || !filter.Contains("DataSets");
      bool showCommonValues = filter == null || !filter.Contains("Common Values");
      // Constants come first so property-specific values sit at the top of the tree.
      if (constants != null && constants.Count > 0)
        tvFields.Nodes.Add(FillConstantsNode(constants));
      if (showCommonValues)
        tvFields.Nodes.Add(CreateExpressionNode(root, "Globals", ExpressionEditorResources.ExpressionEditorCommonValues));
      tvFields.Nodes.Add(FillParametersNode());
      // Slicers appear only when the report designer reports them enabled; without a designer they
      // are hidden.
      if (showSlicers)
        tvFields.Nodes.Add(FillSlicersNode());
      if (showFields)
        tvFields.Nodes.Add(FillFieldsNode(reportItem));
      if (showDataSets)
        tvFields.Nodes.Add(FillDatasetsNode());
      tvFields.Nodes.Add(CreateExpressionNode(root, "Operations", null));
      tvFields.Nodes.Add(CreateExpressionNode(root, "Common Functions", null, filter));
      if (showDocumentMap)
        tvFields.Nodes.Add(CreateExpressionNode(root, "Document Map", ExpressionEditorResources.ExpressionEditorDocumentMap, filter));
      // The theme node is added only when a theme with constants is attached, since
      // FillThemeConstantsNode returns null otherwise.
      TreeNode node = this.FillThemeConstantsNode();
      if (node != null)
        this.tvFields.Nodes.Add(node);
      if (reportItem == null)
        return;
      ReportPartsCollection reportParts = this._report.Report.ReportParts;
      // A report-part node is added only when some report part refers to the selected item by
      // name.
      ReportPart reportPart = reportParts != null ? reportParts.FirstOrDefault(x => x.ReportItemName == reportItem.Name) : null;
      if (reportPart == null)
        return;
      this.tvFields.Nodes.Add(this.FillReportPartProperties(reportPart));
    }

    private void PopulateFieldsTree()
    {
      XElement root = XDocument.Parse(CommonResources.ExpressionFields).Root;
      tvFields.Nodes.Add(CreateExpressionNode(root, "Globals", ExpressionEditorResources.ExpressionEditorCommonValues));
      if (_dataSet != null)
        tvFields.Nodes.Add(FillFieldsNode(null));
      tvFields.Nodes.Add(CreateExpressionNode(root, "Operations", null));
      tvFields.Nodes.Add(CreateExpressionNode(root, "Common Functions", null));
    }

    /// <summary>
    /// Builds the Constants section; an empty or null collection yields the header node with no
    /// children.
    /// </summary>
    private TreeNode FillConstantsNode(ICollection constants)
    {
      TreeNode constantsNode = new TreeNode(ExpressionEditorResources.ExpressionEditorConstants);
      if (constants == null || constants.Count == 0)
        return constantsNode;
      foreach (object constant in constants)
      {
        string caption = constant.ToString();
        string expression = caption;
        // Field references are shown by field name but inserted as the full reference without the
        // leading "=", so ReplaceText does not double the equals sign.
        Match match = ExpressionEditorControl.constantFieldRegex.Match(caption);
        if (match.Success)
        {
          expression = match.Groups["FieldExpression"].Value;
          caption = match.Groups["FieldName"].Value;
        }
        TreeNode constantNode = new TreeNode(caption);
        ExpressionEditorControl.ExpressionNodeInfo nodeInfo = new ExpressionEditorControl.ExpressionNodeInfo(expression);
        constantNode.Tag = nodeInfo;
        constantsNode.Nodes.Add(constantNode);
      }
      return constantsNode;
    }

    private TreeNode FillParametersNode()
    {
      TreeNode parametersNode = new TreeNode(CommonResources.Parameters);
      if (_report.Report.ReportParameters.Count == 0)
        return parametersNode;
      foreach (ReportParameter reportParameter in _report.Report.ReportParameters)
      {
        TreeNode parameterNode = new TreeNode(reportParameter.Name);
        // Each parameter inserts "Parameters!<name>.Value", formatted with the invariant culture
        // so the expression text does not depend on locale.
        ExpressionEditorControl.ExpressionNodeInfo nodeInfo = new ExpressionEditorControl.ExpressionNodeInfo(string.Format(CultureInfo.InvariantCulture, "Parameters!{0}.Value", reportParameter.Name));
        parameterNode.Tag = nodeInfo;
        parametersNode.Nodes.Add(parameterNode);
      }
      return parametersNode;
    }

    private TreeNode FillSlicersNode()
    {
      TreeNode treeNode = new TreeNode(CommonResources.Slicers);
      if (_report.Report.ReportSlicers.Count == 0)
        return treeNode;

      treeNode.Nodes.AddRange(
        _report.Report.ReportSlicers.Select(slicer => 
          new TreeNode(slicer.Name) { Tag = new ExpressionEditorControl.ExpressionNodeInfo(GetSlicerExpression(slicer.Name)) })
              .ToArray());
      return treeNode;
    }

    private TreeNode FillFieldsNode(ReportItem reportItem)
    {
      // A data set given through Initialize(IDataSet) takes precedence; otherwise the data set is
      // derived from the report item.
      IDataSet dataSet = _dataSet ?? GetDataSetFromReport(reportItem);
      string text = CommonResources.Fields;
      // With no data set the section still appears, as an empty "Fields" header.
      if (dataSet == null)
        return new TreeNode(text);
      // The caption names the data set, for example "Fields (Orders)".
      text = string.Format("{0} ({1})", text, dataSet.Name);
      TreeNode treeNode = new TreeNode(text);
      foreach (Field field in DesignerUtilities.GetVisibleDataSetFields(_report.Report, dataSet))
      {
        TreeNode node = new TreeNode(field.Name);
        ExpressionEditorControl.ExpressionNodeInfo nodeInfo = new ExpressionEditorControl.ExpressionNodeInfo(string.Format(CultureInfo.InvariantCulture, "{0}", DesignerUtilities.GenerateFieldValueExpression(field.Name)));
        node.Tag = nodeInfo;
        treeNode.Nodes.Add(node);
      }
      return treeNode;
    }

    private TreeNode FillReportPartProperties(ReportPart reportPart)
    {
      TreeNode treeNode = new TreeNode(ExpressionEditorResources.ReportPartProperties);
      treeNode.Nodes.AddRange(reportPart.Properties.Select(x =>
      {
        // Report-part properties insert "PartProperties!<name>.Value" and carry their own
        // description, so the help grid shows it instead of resource text.
        ExpressionEditorControl.ExpressionNodeInfo expressionNodeInfo = new ExpressionEditorControl.ExpressionNodeInfo(string.Format(CultureInfo.InvariantCulture, "PartProperties!{0}.Value", x.Name), x.Description, ExpressionEditorResources.ReportPartExpressionExample);
        return new TreeNode(x.Name)
        {
          Tag = expressionNodeInfo
        };
      }).ToArray());
      return treeNode;
    }

    private IDataSet GetDataSetFromReport(ReportItem reportItem)
    {
      // Picks the container whose data set binding counts: a data region, or a custom report item
      // acting as one, is used itself; any other item uses its Parent, and a null item gives a
      // null container.
      IReportComponentContainer componentContainer = !(reportItem is DataRegion) ? (!(reportItem is CustomReportItem) || !((CustomReportItem) reportItem).IsDataRegion ? (reportItem == null ? null : reportItem.Parent) : reportItem as IReportComponentContainer) : reportItem as IReportComponentContainer;
      string dataSetName = DesignerUtilities.GetBoundDataSetName(componentContainer);
      if (string.IsNullOrEmpty(dataSetName))
      {
        // With no bound name the only data set of the report is used as a fallback; with zero or
        // several data sets there is no answer and null is returned.
        if (_report.Report.DataSets.Count != 1)
          return null;
        dataSetName = _report.Report.DataSets[0].Name;
      }
      // Returns null when no data set carries the resolved name.
      return _report.Report.DataSets.Cast<DataSet>().FirstOrDefault(ds => ds.Name == dataSetName);
    }

    private TreeNode FillDatasetsNode()
    {
      TreeNode treeNode = new TreeNode(ExpressionEditorResources.ExpressionEditorDatasets);
      foreach (DataSet dataSet in _report.Report.DataSets)
      {
        // Shared data set references are listed even though they have no data source of their own.
        bool isSharedDatasetReference = dataSet.SharedDataSet != null;
        if (GetDataSource(dataSet) == null && !isSharedDatasetReference)
          return treeNode;
        TreeNode dataSetNode = new TreeNode(dataSet.Name);
        FillFieldsNodeImpl(dataSetNode, dataSet, DatasetsNode);
        treeNode.Nodes.Add(dataSetNode);
      }
      return treeNode;
    }

    private void FillFieldsNodeImpl(
      TreeNode treeNode,
      DataSet dataSet,
      Func<Field, string, TreeNode> convert)
    {
      // Only the fields that DesignerUtilities reports as visible for the data set are added, each
      // converted by the given callback with the data set name.
      foreach (Field field in DesignerUtilities.GetVisibleDataSetFields(_report.Report, dataSet))
        treeNode.Nodes.Add(convert(field, dataSet.Name));
    }

    private TreeNode DatasetsNode(Field field, string datasetName)
    {
      // Numeric fields get Sum and others get First, so the inserted expression is an aggregate.
      // For a float field Amount in data set Orders the caption is "Sum(Amount)" and the value is
      // Sum applied to the field's value expression with "Orders" as scope.
      string dataSetFieldPrefix = GetDataSetFieldPrefix(field);
      string text = string.Format(CultureInfo.InvariantCulture, "{0}({1})", dataSetFieldPrefix, field.Name);
      string str = string.Format(CultureInfo.InvariantCulture, "{0}({1}, \"{2}\")", dataSetFieldPrefix, DesignerUtilities.GenerateFieldValueExpression(field.Name), datasetName);
      TreeNode node = new TreeNode(text);
      ExpressionEditorControl.ExpressionNodeInfo nodeInfo = new ExpressionEditorControl.ExpressionNodeInfo(str, "");
      node.Tag = nodeInfo;
      return node;
    }

    private TreeNode FillThemeConstantsNode()
    {
      // Returns null when the report's site offers no theme service, no theme is attached, or the
      // theme has no constants, so the caller can skip the section.
      if (!(((Component) _report).Site.GetService(typeof (ITheme)) is ITheme service) || !service.ThemeAttached)
        return null;
      Theme theme = service.Theme;
      if (theme == null || theme.ConstantsDictionary.Count == 0)
        return null;
      TreeNode themeNode = new TreeNode(ExpressionEditorResources.ExpressionEditorTheme);
      TreeNode constantsNode = new TreeNode(ExpressionEditorResources.ExpressionEditorConstants);
      themeNode.Nodes.Add(constantsNode);
      foreach (KeyValuePair<string, ThemeConstant> constant in theme.ConstantsDictionary)
      {
        // Each theme constant inserts a lookup by key, such as Theme.Constants("Accent"), and
        // shows the constant's description in the help grid.
        string str = string.Format(CultureInfo.InvariantCulture, "Theme.Constants(\"{0}\")", constant.Key);
        TreeNode node = new TreeNode(constant.Key)
        {
          Tag = new ExpressionEditorControl.ExpressionNodeInfo(str, constant.Value.Description)
        };
        constantsNode.Nodes.Add(node);
      }
      return themeNode;
    }

    private static TreeNode CreateExpressionNode(
      XContainer root,
      string name,
      string label,
      string[] childNodefilter = null)
    {
      // Takes the first expressionNode element whose name attribute matches and builds its subtree
      // with the optional child filter.
      return CreateNode(root.Elements("expressionNode").FirstOrDefault(x => (string) x.Attribute("name") == name), label, childNodefilter);
    }

    private static TreeNode CreateNode(
      XElement node,
      string label,
      string[] nodefilter = null)
    {
      // A non-empty label overrides the caption from XML, which lets the top-level sections use
      // localized captions.
      string key = string.IsNullOrEmpty(label) ? (string) node.Attribute("caption") : label;
      string str = (string) node.Element("value");
      string description = (string) node.Element("description");
      TreeNode resultNode = new TreeNode(key)
      {
        Tag = new ExpressionEditorControl.ExpressionNodeInfo(str ?? string.Empty, description ?? string.Empty),
        Name = (string) node.Attribute("name")
      };
      XElement xelement = node.Element("nodes");
      if (xelement != null)
      {
        // Children are built recursively with the same filter, so filtered names are removed at
        // every depth, compared against each child's displayed text.
        foreach (TreeNode treeNode in xelement.Elements().Select(e => ExpressionEditorControl.CreateNode(e, null, nodefilter)))
        {
          if (nodefilter == null || !nodefilter.Contains(treeNode.Text))
            resultNode.Nodes.Add(treeNode);
        }
      }
      return resultNode;
    }

    private void PopulateExpressionHelper()
    {
      _exprHelperTable = new DataTable("Helpers");
      // Loads the resource set for the current UI culture, falling back to parent cultures, so
      // help text follows the user's language.
      ResourceSet resourceSet = new ComponentResourceManager(typeof (ExpressionEditorControl)).GetResourceSet(Thread.CurrentThread.CurrentUICulture, true, true);
      _resources = resourceSet.Cast<DictionaryEntry>().Where(de => de.Key is string && de.Value is string).ToDictionary(de => (string) de.Key, de => (string) de.Value);
      DataColumn column1 = new DataColumn("Header", Type.GetType("System.String"));
      DataColumn column2 = new DataColumn("Value", Type.GetType("System.String"));
      _exprHelperTable.Columns.Add(column1);
      _exprHelperTable.Columns.Add(column2);
      // The three rows hold syntax, description and example in that fixed order; PutRowValue and
      // UpdateExpressionHelper address them by index 0, 1 and 2.
      DataRow row1 = _exprHelperTable.NewRow();
      DataRow row2 = _exprHelperTable.NewRow();
      DataRow row3 = _exprHelperTable.NewRow();
      _exprHelperTable.Rows.Add(row1);
      _exprHelperTable.Rows.Add(row2);
      _exprHelperTable.Rows.Add(row3);
      // Binding first creates the grid's columns from the table, which the column styling below
      // relies on.
      exprHelp.DataSource = _exprHelperTable;
      row1["Header"] = _resources["TextOfSyntaxRowHeader"];
      row2["Header"] = _resources["TextOfDescriptionRowHeader"];
      row3["Header"] = _resources["TextOfExampleRowHeader"];
      PutRowValue(0, _resources["DefaultHelperValue"]);
      PutRowValue(1, _resources["DefaultHelperValue"]);
      PutRowValue(2, _resources["DefaultHelperValue"]);
      Font font = exprHelp.Font;
      // The header column is bold and right-aligned, while the value column wraps and fills the
      // remaining width.
      exprHelp.Columns[0].DefaultCellStyle.Font = new Font(font, FontStyle.Bold);
      exprHelp.Columns[0].DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopRight;
      exprHelp.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells;
      exprHelp.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCells;
      exprHelp.Columns[1].DefaultCellStyle.WrapMode = DataGridViewTriState.True;
      exprHelp.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
      exprHelp.Refresh();
    }

    /// <summary>Sets the value cell of a helper row (0 syntax, 1 description, 2 example).</summary>
    private void PutRowValue(int index, string value)
    {
      _exprHelperTable.Rows[index]["Value"] = value;
    }

    private void UpdateExpressionHelper()
    {
      DataRow row1 = _exprHelperTable.Rows[0];
      DataRow row2 = _exprHelperTable.Rows[1];
      DataRow row3 = _exprHelperTable.Rows[2];
      TreeNode selectedNode = tvFields.SelectedNode;
      string functionName;
      if (selectedNode != null)
      {
        // The help key is the node name with whitespace and parentheses removed, in lower case: a
        // node named "Count Distinct" gives "countdistinct".
        functionName = Regex.Replace(selectedNode.Name, "(\\s+|\\(|\\))", "").ToLower();
        // The "+" node under Concatenation is mapped to the resource key "add".
        if (selectedNode.FullPath == "Operations\\Concatenation\\+")
          functionName = "add";
      }
      else
      {
        // With no selection all three rows fall back to the default help text.
        PutRowValue(0, _resources["DefaultHelperValue"]);
        PutRowValue(1, _resources["DefaultHelperValue"]);
        PutRowValue(2, _resources["DefaultHelperValue"]);
        return;
      }
      ExpressionEditorControl.ExpressionNodeInfo? tag = (ExpressionEditorControl.ExpressionNodeInfo?) selectedNode.Tag;
      // Help text stored on the node wins; otherwise the first resource whose lower-cased key
      // contains ":<name>:syntax" is used. The colons on both sides keep one function's name from
      // matching inside another's, and a missing resource leaves the cell null.
      string syntax = string.IsNullOrEmpty(tag?.Syntax) ? _resources.FirstOrDefault(p => p.Key.ToLower().Contains(":" + functionName + ":syntax")).Value : tag?.Syntax;
      string description = string.IsNullOrEmpty(tag?.Description) ? _resources.FirstOrDefault(p => p.Key.ToLower().Contains(":" + functionName + ":description")).Value : tag?.Description;
      string example = string.IsNullOrEmpty(tag?.Description) ? _resources.FirstOrDefault(p => p.Key.ToLower().Contains(":" + functionName + ":example")).Value : tag?.Example;
      PutRowValue(0, syntax);
      PutRowValue(1, description);
      PutRowValue(2, example);
      // Rows are re-measured so wrapped descriptions of different lengths fit.
      exprHelp.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
      exprHelp.Refresh();
    }

    private static string GetDataSetFieldPrefix(Field field)
    {
      ExpressionResultType resultType = field.Value.ResultType;
      // Float and Integer fields are summed; every other result type, such as strings or dates,
      // takes the first value.
      return resultType == ExpressionResultType.Float || resultType == ExpressionResultType.Integer ? "Sum" : "First";
    }

    private DataSource GetDataSource(IDataSet dataSet)
    {
      // A nested data set has no query source of its own, so it is resolved to its root before the
      // data source is looked up by name.
      if (dataSet.IsNested())
        dataSet = DataSetUtils.FindRootDataSet(dataSet, _report.Report.DataSets);
      string dataSourceName = dataSet?.Query.DataSourceName;
      // Returns null when no data source of the report has the query's data source name.
      return _report.Report.DataSources.FirstOrDefault(dataSource => dataSource.Name == dataSourceName);
    }

    internal static string GetSlicerExpression(string slicerName) =>
      string.Format(CultureInfo.InvariantCulture, "Slicers!{0}.Value", slicerName);

    /// <summary>
    /// Immutable payload stored in each tree node's Tag: the text to insert plus optional help
    /// strings that override resource lookups.
    /// </summary>
    internal struct ExpressionNodeInfo
    {
      private readonly string _value;
      private readonly string _description;
      private readonly string _syntax;
      private readonly string _example;

      public ExpressionNodeInfo(string value, string description = null, string example = null, string syntax = null)
      {
        // Null arguments are stored as empty strings, so Value.Length and the IsNullOrEmpty checks
        // work on any constructed instance.
        _value = value ?? string.Empty;
        _description = description ?? string.Empty;
        _example = example ?? string.Empty;
        _syntax = syntax ?? string.Empty;
      }

      public string Value => _value;

      public string Description => _description;

      public string Syntax => _syntax;

      public string Example => _example;
    }

    /// <summary>
    /// Names that callers can list in an expression node filter; the first four equal the strings
    /// PopulateFieldsTree tests when deciding which top-level sections to add.
    /// </summary>
    internal static class Nodes
    {
      public const string DocumentMap = "Document Map";
      public const string Fields = "Fields";
      public const string DataSets = "DataSets";
      public const string CommonValues = "Common Values";
      public const string Aggregate = "Aggregate";
      public const string Miscellaneous = "Miscellaneous";
    }
  }
}
