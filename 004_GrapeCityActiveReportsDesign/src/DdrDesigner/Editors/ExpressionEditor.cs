/*
 * Runs a report expression editor control built from three parts: a tree of insertable expression
 * pieces, a text box holding the expression, and a three-row help grid. The tree pieces are
 * constants, common values, parameters, slicers, fields, data set aggregates, operations,
 * functions, document map entries, theme constants and report part properties. One of the
 * Initialize overloads fills the tree from the designer host, a type descriptor context or a
 * single data set. Selecting a node stores its ExpressionNodeInfo in _nodeInfo, enables the
 * Append, Insert and Replace buttons when that info has a value, and refreshes the help grid. The
 * buttons and a double-click then splice _nodeInfo.Value into the text box, while help text comes
 * from the node itself or from this control's string resources keyed by the node's name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.Enterprise.Data.Expressions;
using DataSet = GrapeCity.ActiveReports.PageReportModel.DataSet;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors
{
    /// <summary>
    /// Provides basic expression editor form.
    /// </summary>
    internal sealed partial class ExpressionEditor : UserControl
    {
        /// <summary>
        /// Matches a constant written as "=Fields!Name.Value" anywhere in the string, ignoring
        /// case. FieldExpression captures the part after "=" and FieldName the word characters of
        /// the name, so "=Fields!Amount.Value" gives "Fields!Amount.Value" and "Amount". Used by
        /// FillConstantsNode.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex constantFieldRegex = new System.Text.RegularExpressions.Regex("=(?<FieldExpression>Fields\\!(?<FieldName>\\w+)\\.Value)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);
        /// <summary>
        /// Designer of the report body; it is read only for SlicersEnabled, and a null designer
        /// leaves slicers out of the tree.
        /// </summary>
        private ReportDesigner _reportDesigner;
        /// <summary>
        /// Root component of the designer host; the report-based tree builders read parameters,
        /// slicers, data sets, data sources and report parts from its Report.
        /// </summary>
        private PageReport _report;
        /// <summary>
        /// Data set given by Initialize(IDataSet); when set, FillFieldsNode lists its fields
        /// instead of looking one up from the selected report item.
        /// </summary>
        private IDataSet _dataSet;
        /// <summary>
        /// Info of the node last selected or double-clicked; AppendText, InsertText and ReplaceText
        /// all insert its Value, and AfterSelect sets it just before enabling the buttons.
        /// </summary>
        private ExpressionNodeInfo _nodeInfo;
        /// <summary>
        /// Backing table of the help grid, with rows 0, 1 and 2 for syntax, description and
        /// example; created by PopulateExpressionHelper.
        /// </summary>
        private DataTable _exprHelperTable;
        /// <summary>
        /// String entries of this control's resource set for the current UI culture: row headers,
        /// the default helper text and per-function help keyed like ":name:syntax".
        /// </summary>
        private Dictionary<string, string> _resources;
        private IServiceProvider _serviceProvider;
        /// <summary>
        /// Used to scale the help pane height to the current vertical DPI on first paint.
        /// </summary>
        private readonly ControlRendering _controlRendering;

        /// <summary>
        /// Immutable payload stored in each tree node's Tag; it is boxed there, so readers cast Tag
        /// back to this struct or to its nullable form.
        /// </summary>
        internal readonly struct ExpressionNodeInfo
        {
            private readonly string _value;
            private readonly string _description;
            private readonly string _example;
            private readonly string _syntax;

            /// <summary>
            /// Initializes a new instance of the <see cref="ExpressionEditor.ExpressionNodeInfo"/>
            /// class.
            /// </summary>
            /// <param name="value">The expression value of the tree node. </param>
            /// <param name="description">The description of the expression node.</param>
            /// <param name="example">The example of expression node usage.</param>
            /// <param name="syntax">The syntax of expression node.</param>
            public ExpressionNodeInfo(string value, string description = null, string example = null, string syntax = null)
            {
                // Null arguments become empty strings so later Length checks and IsNullOrEmpty
                // tests never meet null.
                _value = value ?? string.Empty;
                _description = description ?? string.Empty;
                _example = example ?? string.Empty;
                _syntax = syntax ?? string.Empty;
            }

            /// <summary>
            /// Gets an expression value.
            /// </summary>
            public string Value => _value;

            /// <summary>
            /// Gets an expression description.
            /// </summary>
            public string Description => _description;

            /// <summary>
            /// Gets an expression syntax.
            /// </summary>
            public string Syntax => _syntax;

            /// <summary>
            /// Gets an expression example.
            /// </summary>
            public string Example => _example;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionEditor"/> class.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        public ExpressionEditor(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            _controlRendering = new ControlRendering(serviceProvider, null);
            this.InitializeComponent();
            this.Font = DefaultFontFactory.ApplicationDefaultFont;
            // The splitter position depends on the final control height, which is only known once
            // the control is laid out, so it is set on the first paint.
            this.Paint += OnPaint;
            // Goes through the Expression setter, which leaves the caret just after the "=".
            this.Expression = "=";
        }

        private void OnPaint(object sender, PaintEventArgs e)
        {
            // Unsubscribing first makes the splitter adjustment run for the first paint only, so
            // later drags of the splitter by the user are kept.
            this.Paint -= OnPaint;
            base.OnPaint(e);
            // Places the splitter so the lower help pane is defaultExprHelpHeightAt96Dpi tall
            // after DPI scaling: a 400 pixel high container with a 4 pixel splitter and a scaled
            // help height of 100 gets a distance of 296.
            this.splitContainer.SplitterDistance = this.splitContainer.Height - splitContainer.SplitterWidth - _controlRendering.ScaleToCurrentDpiY(defaultExprHelpHeightAt96Dpi);
        }

        /// <summary>
        /// Removes node from the tree.
        /// </summary>
        /// <param name="text">The node text.</param>
        internal void RemoveNode(string text)
        {
            // Searches the tree for the node with the given text through the designer helper and
            // detaches it from its parent's collection.
            var nodefield = DesignerHelper.FindByText(this.tvFields.Nodes, text);
            if (nodefield != null)
            {
                nodefield.Parent.Nodes.Remove(nodefield);
            }
        }

        /// <summary>
        /// Initializes the expression editor with the specified data.
        /// </summary>
        /// <param name="host">Host of PageReport designer.</param>
        /// <param name="dataSets">The data sets.</param>
        /// <param name="nodefilter">The expression fields filter.</param>
        public void Initialize(IDesignerHost host, ICollection dataSets, string[] nodefilter = null)
        {
            // Without a host there is no report to read, so the tree stays empty.
            if (host == null)
            {
                return;
            }

            _report = host.RootComponent as PageReport;

            // The designer is needed here only to know whether slicers are enabled.
            _reportDesigner = host.GetDesigner(_report.Report) as ReportDesigner;

            var selectionService = host.GetService(typeof (ISelectionService)) as ISelectionService;
            // Without a selection service no context item can be found, and the tree is left
            // unfilled.
            if (selectionService == null)
            {
                return;
            }

            // get expression context
            // Context - one of ReportComponents, or children of IReportItemChild interface which has Parent member
            var reportItem = selectionService.PrimarySelection as ReportItem;
            // A selected child such as a table cell or line point is not itself a ReportItem, so
            // its parent item becomes the context that decides which data set's fields are shown.
            if (reportItem == null)
            {
                // for child elements of ReportComponents - cell, linepoint es
                var reportItemChild = selectionService.PrimarySelection as IReportItemChild;
                if (reportItemChild != null)
                {
                    reportItem = reportItemChild.Parent;
                }
            }

            // _report and _reportDesigner must be set before this call because the node builders
            // read them. The helper grid is filled next, and the buttons stay disabled until a
            // node with a value is selected.
            this.PopulateFieldsTree(reportItem, dataSets, nodefilter);
            this.PopulateExpressionHelper();
            this.EnableExpressionButtons(false);
        }

        /// <summary>
        /// Initializes the expression editor with the specified context.
        /// </summary>
        /// <param name="context">Type descriptor context.</param>
        /// <exception cref="ArgumentNullException">Context can't be null.</exception>
        public void Initialize(ITypeDescriptorContext context)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));

            // An ExpressionNodeFilterAttribute on the edited property lists root or child node
            // captions to hide, such as "Fields" or "Document Map".
            var filter = context.PropertyDescriptor?.Attributes[typeof(ExpressionNodeFilterAttribute)] as ExpressionNodeFilterAttribute;

            ICollection filltypes = null;
            PropertyDescriptor descriptor = context.PropertyDescriptor;
            // Only properties whose converter offers standard values get a Constants node.
            if (descriptor != null && descriptor.Converter.GetStandardValuesSupported(context))
            {
                // get constant list from type converter
                var constantFields = descriptor.Attributes[typeof(ExpressionEditorAttribute)] as ExpressionEditorAttribute;
                // Constants are taken unless an ExpressionEditorAttribute is present with
                // FillConstants turned off.
                if (constantFields == null || constantFields.FillConstants)
                {
                    filltypes = descriptor.Converter.GetStandardValues(context);
                }

                // get constant values
                if (filltypes != null)
                {
                    // Each standard value is turned into its converter string. That string is the
                    // text shown in the tree and, unless it matches constantFieldRegex, also the
                    // text inserted.
                    filltypes = filltypes.Cast<object>().Select(t => descriptor.Converter.ConvertToString(context, t)).ToArray();
                }
            }

            // The context item is resolved in turn as a report item itself, the parent of a child
            // element, or the custom report item of a style descriptors object; the last check
            // runs after the child check and wins if both apply.
            ReportItem reportItem = context.Instance as ReportItem;
            if (reportItem == null)
            {
                // for child elements of ReportComponents - cell, linepoint es
                var reportItemChild = context.Instance as IReportItemChild;
                if (reportItemChild != null)
                {
                    reportItem = reportItemChild.Parent;
                }

                var styleDescriptors = context.Instance as StyleDescriptors;
                if (styleDescriptors != null)
                {
                    reportItem = styleDescriptors.CustomReportItem;
                }
            }

            // The host is fetched through the descriptor context; without it nothing is populated.
            var host = DesignerHelper.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost;
            if (host == null)
            {
                return;
            }

            _report = host.RootComponent as PageReport;

            _reportDesigner = host.GetDesigner(_report.Report) as ReportDesigner;

            // filltypes may be null here, in which case PopulateFieldsTree adds no Constants node.
            this.PopulateFieldsTree(reportItem, filltypes, filter?.Nodes);
            this.PopulateExpressionHelper();
            this.EnableExpressionButtons(false);
        }

        /// <summary>
        /// Initializes the expression editor.
        /// </summary>
        internal void Initialize()
        {
            // Lighter form that shows only common values, the fields of _dataSet, operations and
            // functions, with no report lookups.
            PopulateFieldsTree();
        }

        /// <summary>
        /// Initializes the expression editor with the specified context.
        /// </summary>
        /// <param name="dataSet">Data set which fields shoud be displayed.</param>
        internal void Initialize(IDataSet dataSet)
        {
            // Must be set before Initialize() so that FillFieldsNode uses this data set.
            this._dataSet = dataSet;
            Initialize();
        }

        /// <summary>
        /// Releases all resources used by this <see cref="Control"/>.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components comes from the designer-generated part of the class.
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void tvFields_AfterSelect(object sender, TreeViewEventArgs e)
        {
            bool fEnable = false;
            // Nodes built without a Tag, such as the Parameters, Slicers and Fields roots, leave
            // the previous _nodeInfo in place but keep the buttons disabled.
            if (e.Node.Tag != null)
            {
                _nodeInfo = (ExpressionNodeInfo)e.Node.Tag;
                // XML nodes without a value element carry an empty value, so selecting them
                // disables the buttons too.
                fEnable = _nodeInfo.Value.Length > 0;
            }
            EnableExpressionButtons(fEnable);
            // Help is refreshed for every selection, including nodes without info, which fall back
            // to resource text.
            this.UpdateExpressionHelper();
        }

        private void tvFields_DoubleClick(object sender, System.EventArgs e)
        {
            TreeNode node = tvFields.SelectedNode;
            if (node.Tag == null)
            {
                return;
            }
            _nodeInfo = (ExpressionNodeInfo)node.Tag;
            // A double-click acts like Append, but only for nodes with a non-empty value.
            if (_nodeInfo.Value.Length > 0)
            {
                AppendText();
            }
        }

        private void btnReplace_Click(object sender, System.EventArgs e)
        {
            ReplaceText();
        }

        private void btnInsert_Click(object sender, System.EventArgs e)
        {
            InsertText();
        }

        private void btnAppend_Click(object sender, System.EventArgs e)
        {
            AppendText();
        }

        /// <summary>
        /// Gets or sets the value of the expression.
        /// </summary>
        /// <value>The expression text.</value>
        public string Expression
        {
            // Returns the raw text box text, including the leading "=" and any line breaks as
            // typed.
            get { return this.tbExpression.Text; }
            set
            {
                // An empty expression is shown as a lone "=", the start of every expression here.
                if (string.IsNullOrEmpty(value))
                {
                    value = "=";
                }

                // Converts bare "\n" line breaks so the multiline text box shows them as separate
                // lines.
                this.tbExpression.Text = ReplaceNewLineSymbols(value); ;
                if (value == "=")
                {
                    // The caret goes after the "=" so typing continues the expression.
                    this.tbExpression.SelectionStart = 1;
                }
            }
        }

        private static string ReplaceNewLineSymbols(string text)
        {
            // Conversion happens only when the text holds no Environment.NewLine at all. "a\nb"
            // becomes "a", Environment.NewLine, "b", while text that already has one is returned
            // unchanged even if it also has a bare "\n".
            if (!text.Contains(Environment.NewLine))
            {
                if (text.Contains("\n"))
                {
                    return text.Replace("\n", Environment.NewLine);
                }
            }
            return text;
        }

        /// <summary>
        /// Enables the expression buttons.
        /// </summary>
        /// <param name="fEnable">true, if buttons should be enabled; otherwise, false.</param>
        private void EnableExpressionButtons(bool fEnable)
        {
            this.btnAppend.Enabled = fEnable;
            this.btnInsert.Enabled = fEnable;
            this.btnReplace.Enabled = fEnable;
        }

        /// <summary>
        /// Adds the expression value to the end of the expression.
        /// </summary>
        private void AppendText()
        {
            // Appends the value directly, without spaces, and moves the caret to the end so
            // repeated appends chain.
            this.tbExpression.AppendText(this._nodeInfo.Value);
            this.tbExpression.SelectionStart = this.tbExpression.Text.Length;
            this.tbExpression.Focus();
        }

        /// <summary>
        /// Inserts the expression value in the specified cursor position.
        /// </summary>
        private void InsertText()
        {
            // The value is padded with one space on each side. With text "=1+", caret at 3 and
            // value "2", the text becomes "=1+ 2 " and the caret moves to 6, just after the
            // inserted piece.
            string str = string.Format(" {0} ", this._nodeInfo.Value);
            int indx = this.tbExpression.SelectionStart;
            string newText = this.tbExpression.Text.Insert(indx, str);
            this.tbExpression.Text = newText;
            this.tbExpression.SelectionStart = indx + str.Length;
            this.tbExpression.Focus();
        }

        /// <summary>
        /// The expression will be replaced by the expression value.
        /// </summary>
        private void ReplaceText()
        {
            // Discards the whole expression and starts again from "=" plus the value, so
            // "Fields!A.Value" yields "=Fields!A.Value".
            this.tbExpression.Text = "=" + this._nodeInfo.Value;
            this.tbExpression.SelectionStart = this.tbExpression.Text.Length;
            this.tbExpression.Focus();
        }

        /// <summary>
        /// Fills fields tree.
        /// </summary>
        /// <param name="reportItem">The report item.</param>
        /// <param name="fillTypes">Collection of constants.</param>
        /// <param name="nodefilter">The expression nodes filter.</param>
        private void PopulateFieldsTree(ReportItem reportItem, ICollection fillTypes, string[] nodefilter = null)
        {
            // The expression catalog is an XML resource whose root holds expressionNode elements
            // looked up by their name attribute; it is parsed again on each call.
            XElement el = XDocument.Parse(CommonResources.ExpressionFields).Root;
            // A missing designer counts as slicers disabled.
            var supportSlicers = _reportDesigner?.SlicersEnabled ?? false;

            // The filter names here are exact, case-sensitive captions; a filter holding none of
            // them shows all four optional groups.
            var showDocuments = (nodefilter == null || !nodefilter.Contains("Document Map"));
            var showFields = (nodefilter == null || !nodefilter.Contains("Fields"));
            var showDatasets = (nodefilter == null || !nodefilter.Contains("DataSets"));
            var showGlobal = (nodefilter == null || !nodefilter.Contains("Common Values"));

            // Roots are added in this order: Constants, Common Values, Parameters, Slicers,
            // Fields, DataSets, Operations, Common Functions, Document Map, Theme, then report
            // part properties, with each optional group left out as its check decides.
            if (fillTypes != null && fillTypes.Count > 0)
            {
                this.tvFields.Nodes.Add(FillConstantsNode(fillTypes));
            }

            if (showGlobal)
                this.tvFields.Nodes.Add(CreateExpressionNode(el, "Globals", ExpressionEditorResources.ExpressionEditorCommonValues));

            // The Parameters, Operations and Common Functions roots are added whatever the filter
            // says.
            this.tvFields.Nodes.Add(FillParametersNode());

            if (supportSlicers)
                this.tvFields.Nodes.Add(FillSlicersNode());

            if (showFields)
                this.tvFields.Nodes.Add(FillFieldsNode(reportItem));

            if (showDatasets)
                this.tvFields.Nodes.Add(FillDatasetsNode());

            this.tvFields.Nodes.Add(CreateExpressionNode(el, "Operations"));
            // The filter is passed down so single functions inside Common Functions can be hidden
            // by caption.
            this.tvFields.Nodes.Add(CreateExpressionNode(el, "Common Functions", null, nodefilter));

            if (showDocuments)
                this.tvFields.Nodes.Add(CreateExpressionNode(el, "Document Map", ExpressionEditorResources.ExpressionEditorDocumentMap, nodefilter));
            // Returns null when there are no theme constants to show.
            var themeNode = FillThemeConstantsNode();
            if (themeNode != null)
            {
                this.tvFields.Nodes.Add(themeNode);
            }

            // Fill Report Part Properties
            if (reportItem == null)
            {
                // Without a context item there is no report part to match.
                return;
            }

            // A report part is linked by the name of its report item. Only the first match is
            // used, and ReportParts may be null.
            var reportPart = this._report.Report.ReportParts?.FirstOrDefault(d => d.ReportItemName == reportItem.Name);
            if (reportPart != null)
            {
                this.tvFields.Nodes.Add(FillReportPartProperties(reportPart));
            }
        }

        /// <summary>
        /// Fills fields tree.
        /// </summary>
        private void PopulateFieldsTree()
        {
            // Data set mode keeps only Globals, the data set's fields, and the Operations and
            // Common Functions groups, with no node filter.
            XElement el = XDocument.Parse(CommonResources.ExpressionFields).Root;
            this.tvFields.Nodes.Add(CreateExpressionNode(el, "Globals", ExpressionEditorResources.ExpressionEditorCommonValues));
            if (_dataSet != null)
            {
                var node = FillFieldsNode(null);
                tvFields.Nodes.Add(node);
            }

            this.tvFields.Nodes.Add(CreateExpressionNode(el, "Operations"));
            this.tvFields.Nodes.Add(CreateExpressionNode(el, "Common Functions"));
        }

        /// <summary>
        /// Fills the constants node.
        /// </summary>
        /// <param name="constants">The constants collection.</param>
        /// <returns>Constants tree node.</returns>
        private TreeNode FillConstantsNode(ICollection constants)
        {
            // The root is created even for an empty collection; PopulateFieldsTree only calls this
            // with at least one constant.
            TreeNode nodeConst = new TreeNode(ExpressionEditorResources.ExpressionEditorConstants);
            if (constants == null || constants.Count == 0)
            {
                return nodeConst;
            }

            IEnumerator iterator = constants.GetEnumerator();
            while (iterator.MoveNext())
            {
                // A constant that is a field reference shows its field name:
                // "=Fields!Region.Value" becomes a node "Region" that inserts
                // "Fields!Region.Value", while "Left" stays "Left" both as text and as inserted
                // value.
                string field = iterator.Current.ToString();
                string fieldExpression = field;
                var fieldMatch = constantFieldRegex.Match(field);
                if (fieldMatch.Success)
                {
                    fieldExpression = fieldMatch.Groups["FieldExpression"].Value;
                    field = fieldMatch.Groups["FieldName"].Value;
                }

                TreeNode node = new TreeNode(field);
                ExpressionNodeInfo nodeInfo = new ExpressionNodeInfo(fieldExpression);
                node.Tag = nodeInfo;
                nodeConst.Nodes.Add(node);
            }
            return nodeConst;
        }

        /// <summary>
        /// Fills the parameters node.
        /// </summary>
        /// <returns>Parameters tree node.</returns>
        private TreeNode FillParametersNode()
        {
            TreeNode nodeParams = new TreeNode(CommonResources.Parameters);

            // With no parameters, the Parameters root is still added, but empty.
            if (this._report.Report.ReportParameters.Count == 0)
            {
                return nodeParams;
            }

            foreach (ReportParameter param in this._report.Report.ReportParameters)
            {
                TreeNode node = new TreeNode(param.Name);
                // Builds the parameter reference, such as "Parameters!Region.Value" for a
                // parameter named Region.
                ExpressionNodeInfo nodeInfo = new ExpressionNodeInfo(string.Format(CultureInfo.InvariantCulture, "Parameters!{0}.Value", param.Name));
                node.Tag = nodeInfo;
                nodeParams.Nodes.Add(node);
            }
            return nodeParams;
        }

        /// <summary>
        /// Shared helper for the slicer reference form: "Region" gives "Slicers!Region.Value".
        /// </summary>
        internal static string GetSlicerExpression(string name)
        {
            return string.Format(CultureInfo.InvariantCulture, "Slicers!{0}.Value", name);
        }

        private TreeNode FillSlicersNode()
        {
            TreeNode nodeParams = new TreeNode(CommonResources.Slicers);

            if (this._report.Report.ReportSlicers.Count == 0)
            {
                return nodeParams;
            }

            // One child per slicer, each inserting its slicer reference.
            nodeParams.Nodes.AddRange(this._report.Report.ReportSlicers.Select(a => new TreeNode(a.Name)
            {
                Tag = new ExpressionNodeInfo(GetSlicerExpression(a.Name)),
            }).ToArray());
            return nodeParams;
        }

        /// <summary>
        /// Fills the fields node.
        /// </summary>
        /// <param name="reportItem">Report item if a child of Items otherwise null.</param>
        /// <returns>Fields tree node.</returns>
        private TreeNode FillFieldsNode(ReportItem reportItem)
        {
            // An explicitly set _dataSet wins; otherwise the data set bound to the context item is
            // looked up.
            var dataSet = this._dataSet ?? this.GetDataSetFromReport(reportItem);
            var fieldsNodeText = CommonResources.Fields;
            if (dataSet == null)
            {
                // With no data set found, the Fields node has no children.
                return new TreeNode(fieldsNodeText);
            }

            // Shows the data set name in the caption, for example "Fields (Orders)".
            fieldsNodeText = $"{fieldsNodeText} ({dataSet.Name})";
            TreeNode nodeFields = new TreeNode(fieldsNodeText);

            // Only fields the designer helper reports as visible are listed, and each inserts the
            // value expression the helper builds from the field name.
            var fields = DesignerHelper.GetVisibleDataSetFields(_report.Report, dataSet);
            foreach (Field field in fields)
            {
                TreeNode node = new TreeNode(field.Name);
                ExpressionNodeInfo nodeInfo = new ExpressionNodeInfo(string.Format(CultureInfo.InvariantCulture, "{0}", DesignerHelper.GenerateFieldValueExpression(field.Name)));
                node.Tag = nodeInfo;
                nodeFields.Nodes.Add(node);
            }
            return nodeFields;
        }

        /// <summary>
        /// Fills the report part properties node.
        /// </summary>
        /// <param name="reportPart">Report part.</param>
        /// <returns>Properties node.</returns>
        private TreeNode FillReportPartProperties(ReportPart reportPart)
        {
            TreeNode reportPartPropNodeParent = new TreeNode(ExpressionEditorResources.ReportPartProperties);

            // Each property inserts its "PartProperties!Name.Value" reference and carries the
            // property description plus a shared example for the help grid.
            reportPartPropNodeParent.Nodes.AddRange(reportPart.Properties.Select(c => new TreeNode(c.Name)
            {
                Tag = new ExpressionNodeInfo(string.Format(CultureInfo.InvariantCulture, "PartProperties!{0}.Value", c.Name), c.Description, ExpressionEditorResources.ReportPartExpressionExample),
            }).ToArray());

            return reportPartPropNodeParent;
        }

        /// <summary>
        /// Gets the data set from report.
        /// </summary>
        /// <param name="reportItem">The report item.</param>
        /// <returns>Data Set</returns>
        private IDataSet GetDataSetFromReport(ReportItem reportItem)
        {
            // Picks the container whose data set binding counts: the item itself when it is a data
            // region or a custom report item acting as one, otherwise the item's parent. A null
            // item gives a null container.
            IReportComponentContainer contextDataRegion = reportItem is DataRegion || (reportItem is CustomReportItem && ((CustomReportItem)reportItem).IsDataRegion) ? reportItem as IReportComponentContainer : reportItem?.Parent;
            string dataSetName = DesignerHelper.GetBoundDataSetName(contextDataRegion);
            // With no bound name, the only data set is used. With zero or two or more data sets
            // the result is null and the Fields node stays empty.
            if (string.IsNullOrEmpty(dataSetName))
            {
                if (_report.Report.DataSets.Count != 1)
                {
                    return null;
                }
                dataSetName = this._report.Report.DataSets[0].Name;
            }

            // Returns null if no data set carries the bound name.
            return _report.Report.DataSets.Cast<DataSet>().FirstOrDefault(b => b.Name == dataSetName);
        }

        /// <summary>
        /// Fills DataSets tree node.
        /// </summary>
        /// <returns>Fields tree node.</returns>
        private TreeNode FillDatasetsNode()
        {
            TreeNode nodeDataSets = new TreeNode(ExpressionEditorResources.ExpressionEditorDatasets);
            // Each data set becomes a child named after it, holding one aggregate node per visible
            // field.
            foreach (DataSet dataSet in _report.Report.DataSets)
            {
                bool isShared = dataSet.SharedDataSet != null;
                if (GetDataSource(dataSet) == null && !isShared) { return nodeDataSets; } // if no data for data set, no fields
                /* get fields from data source */
                TreeNode subNodeFields = new TreeNode(dataSet.Name);
                FillFieldsNodeImpl(subNodeFields, dataSet, DatasetsNode);
                nodeDataSets.Nodes.Add(subNodeFields);
            }
            return nodeDataSets;
        }

        /// <summary>
        /// Fills the fields node.
        /// </summary>
        /// <param name="parent">Parent TreeNode</param>
        /// <param name="dataSet">The data set.</param>
        /// <param name="createnode">Method, which create node.</param>
        private void FillFieldsNodeImpl(TreeNode parent, DataSet dataSet, Func<Field, string, TreeNode> createnode)
        {
            // Applies the same visible-field rule as FillFieldsNode; the node factory decides how
            // each field looks.
            var fields = DesignerHelper.GetVisibleDataSetFields(_report.Report, dataSet);
            foreach (Field field in fields)
            {
                parent.Nodes.Add(createnode(field, dataSet.Name));
            }
        }

        /// <summary>
        /// DataSets field tree node creating.
        /// </summary>
        /// <param name="field">The Field.</param>
        /// <param name="datasetName">Name of the dataset.</param>
        /// <returns>Node of Field with required properties</returns>
        private TreeNode DatasetsNode(Field field, string datasetName)
        {
            // Numeric fields get Sum and other fields get First. A Double field Amount in data set
            // Orders shows as "Sum(Amount)" and inserts Sum of the field value expression with
            // "Orders" as the second argument.
            string function = GetDataSetFieldPrefix(field);
            string fName = string.Format(CultureInfo.InvariantCulture, "{0}({1})", function, field.Name);
            string fValue = string.Format(CultureInfo.InvariantCulture, "{0}({1}, \"{2}\")", function, DesignerHelper.GenerateFieldValueExpression(field.Name), datasetName);
            TreeNode node = new TreeNode(fName);
            ExpressionNodeInfo nodeInfo = new ExpressionNodeInfo(fValue, string.Empty);
            node.Tag = nodeInfo;
            return node;
        }

        /// <summary>
        /// Fill Theme's Contant node.
        /// </summary>
        /// <returns>Theme node.</returns>
        private TreeNode FillThemeConstantsNode()
        {
            // No theme service, no attached theme, no theme object, or no constants all return
            // null, which the caller skips.
            if (!(this._report.Site.GetService(typeof(ITheme)) is ITheme themeService) || !themeService.ThemeAttached)
                return null;
            var theme = themeService.Theme;
            if (theme == null || theme.ConstantsDictionary.Count == 0)
                return null;
            // Builds two levels: a Theme root holding a Constants node with one child per key.
            TreeNode themeRootNode = new TreeNode(ExpressionEditorResources.ExpressionEditorTheme);
            TreeNode constants = new TreeNode(ExpressionEditorResources.ExpressionEditorConstants);
            themeRootNode.Nodes.Add(constants);
            foreach (var pair in theme.ConstantsDictionary)
            {
                // Key "Accent" inserts Theme.Constants("Accent"), and the constant's description
                // becomes the node's help description.
                var fValue = string.Format(CultureInfo.InvariantCulture, "Theme.Constants(\"{0}\")", pair.Key);
                TreeNode node = new TreeNode(pair.Key)
                {
                    Tag = new ExpressionNodeInfo(fValue, pair.Value.Description)
                };
                constants.Nodes.Add(node);
            }

            return themeRootNode;
        }

        private static TreeNode CreateExpressionNode(XContainer parent, string name, string caption = null, string[] nodefilter = null)
        {
            // Takes the first expressionNode child whose name attribute equals the given name.
            return CreateNode(parent.Elements("expressionNode")
                .FirstOrDefault(e => (string)e.Attribute("name") == name), caption, nodefilter);
        }

        /// <summary>
        /// Initializes tree node from XML element.
        /// </summary>
        /// <param name="xmlnode">XML element.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="nodefilter">The child node filter.</param>
        /// <returns>A newly ininialized tree node.</returns>
        private static TreeNode CreateNode(XElement xmlnode, string caption, string[] nodefilter = null)
        {
            // An explicit caption replaces the XML caption only at the top level, because children
            // are built with a null caption.
            var caption1 = string.IsNullOrEmpty(caption) ? (string)xmlnode.Attribute("caption") : caption;
            var value = (string)xmlnode.Element("value");
            var description = (string)xmlnode.Element("description");

            // Missing value or description elements become empty strings. The XML name attribute
            // becomes the node Name that UpdateExpressionHelper uses to find help resources.
            var node = new TreeNode(caption1)
            {
                Tag = new ExpressionNodeInfo(value ?? string.Empty, description ?? string.Empty),
                Name = (string) xmlnode.Attribute("name")
            };
            var nodesCollection = xmlnode.Element("nodes");
            if (nodesCollection != null)
            {
                // Children are built recursively with the same filter, so a caption in the filter
                // is hidden at every depth below the top node, while the top node itself is never
                // filtered here.
                foreach (TreeNode cnode in nodesCollection.Elements().Select(e => CreateNode(e, null, nodefilter)))
                {
                    if (nodefilter == null || !nodefilter.Contains(cnode.Text))
                    {
                        node.Nodes.Add(cnode);
                    }
                }
            }
            return node;
        }

        /// <summary>
        /// Tries to initialize the extern resource manager.
        /// </summary>
        private void PopulateExpressionHelper()
        {
            _exprHelperTable = new DataTable("Helpers");
            // Reads the resource set for the current UI culture, loading it if not yet loaded and
            // falling back to parent cultures.
            var resxSet = new ComponentResourceManager(typeof(ExpressionEditor))
                .GetResourceSet(Thread.CurrentThread.CurrentUICulture, true, true);
            // Only string entries are kept, so images and other objects in the resources are
            // skipped.
            _resources = resxSet.Cast<DictionaryEntry>().Where(
                    a=> a.Key is string && a.Value is string).ToDictionary(a => (string) a.Key,a => (string)a.Value );
                        
            DataColumn dtColumn = new DataColumn("Header",System.Type.GetType("System.String"));
            DataColumn dtColumn1 = new DataColumn("Value",System.Type.GetType("System.String"));
            _exprHelperTable.Columns.Add(dtColumn);
            _exprHelperTable.Columns.Add(dtColumn1);
            // Three rows in fixed order (syntax, description, example), which
            // UpdateExpressionHelper and PutRowValue address by index 0, 1 and 2.
            DataRow dtRow = _exprHelperTable.NewRow();
            DataRow dtRow1 = _exprHelperTable.NewRow();
            DataRow dtRow2 = _exprHelperTable.NewRow();
            _exprHelperTable.Rows.Add(dtRow);
            _exprHelperTable.Rows.Add(dtRow1);
            _exprHelperTable.Rows.Add(dtRow2);

            this.exprHelp.DataSource = _exprHelperTable;
            // These resource keys must exist, since the dictionary indexer throws
            // KeyNotFoundException for a missing key.
            dtRow["Header"] = _resources["TextOfSyntaxRowHeader"];
            dtRow1["Header"] = _resources["TextOfDescriptionRowHeader"];
            dtRow2["Header"] = _resources["TextOfExampleRowHeader"];
            PutRowValue(0, _resources["DefaultHelperValue"]);
            PutRowValue(1, _resources["DefaultHelperValue"]);
            PutRowValue(2, _resources["DefaultHelperValue"]);
            var font = this.exprHelp.Font;
            // Gives a bold, top-right header column and a wrapping value column that fills the
            // remaining width.
            this.exprHelp.Columns[0].DefaultCellStyle.Font = new Font(font, FontStyle.Bold);
            this.exprHelp.Columns[0].DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopRight;
            this.exprHelp.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this.exprHelp.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCells;
            this.exprHelp.Columns[1].DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            this.exprHelp.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.exprHelp.Refresh();
        }
        /// <summary>
        /// Update ExpressionHelper table 
        /// </summary>
        private void UpdateExpressionHelper()
        {
            // Rows come in the order created by PopulateExpressionHelper, so that method must have
            // run first.
            var helpRow1 = _exprHelperTable.Rows[0];
            var helpRow2 = _exprHelperTable.Rows[1];
            var helpRow3 = _exprHelperTable.Rows[2];

            string functionName;
            var node = this.tvFields.SelectedNode;
            if (node != null)
            {
                // Help keys use the node name lowercased with whitespace and parentheses removed,
                // so a name "Is Nothing" gives "isnothing". Nodes built in code have an empty
                // Name.
                functionName = Regex.Replace(node.Name, @"(\s+|\(|\))", "").ToLower();
                // The "+" under Concatenation uses the resources keyed "add".
                if (node.FullPath == @"Operations\Concatenation\+")
                    functionName = "add";
            }
            else
            {
                // No selection resets all three rows to the default helper text.
                PutRowValue(0, _resources["DefaultHelperValue"]);
                PutRowValue(1, _resources["DefaultHelperValue"]);
                PutRowValue(2, _resources["DefaultHelperValue"]);
                return;
            }

            // A null Tag gives a null info, so all three values come from the resources.
            var info = (ExpressionNodeInfo?)node.Tag;

            // Node info wins when it has text. Otherwise the first resource whose lowercased key
            // contains ":name:syntax" (for example ":sum:syntax") is used, and no match yields a
            // null value.
            var syntax = string.IsNullOrEmpty(info?.Syntax) ? _resources.FirstOrDefault(a => a.Key.ToLower().Contains($":{functionName}:syntax")).Value : info?.Syntax;
            var description = string.IsNullOrEmpty(info?.Description) ? _resources.FirstOrDefault(a => a.Key.ToLower().Contains($":{functionName}:description")).Value : info?.Description;
            var example = string.IsNullOrEmpty(info?.Description) ? _resources.FirstOrDefault(a => a.Key.ToLower().Contains($":{functionName}:example")).Value : info?.Example;

            PutRowValue(0, syntax);
            PutRowValue(1, description);
            PutRowValue(2, example);
            // Once real content arrives, rows size to their cells without counting headers, so
            // wrapped text grows its row.
            this.exprHelp.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
            this.exprHelp.Refresh();
        }

        /// <summary>
        /// Gets the data set field prefix.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <returns>
        /// Data set field prefix.
        /// </returns>
        private static string GetDataSetFieldPrefix(Field field)
        {
            // Double and Integer results count as numeric; every other result type gets First.
            var resultType = field.Value.ResultType;
            return resultType == ExpressionResultType.Double || resultType == ExpressionResultType.Integer ? "Sum" : "First";
        }

        /// <summary>
        /// Gets the data source.
        /// </summary>
        /// <param name="dataSet">The data set.</param>
        /// <returns>Data source</returns>
        private DataSource GetDataSource(IDataSet dataSet)
        {
            // Nested data sets take their source from the root data set found among the report's
            // data sets.
            if (dataSet.IsNested())
            {
                dataSet = DataSetUtils.FindRootDataSet(dataSet, _report.Report.DataSets);
            }

            // A null root leaves the name null. The first data source with that name is returned,
            // or null when none matches.
            var dataSourceName = dataSet?.Query.DataSourceName;
            return _report.Report.DataSources.FirstOrDefault(b => b.Name == dataSourceName);
        }

    }
}
