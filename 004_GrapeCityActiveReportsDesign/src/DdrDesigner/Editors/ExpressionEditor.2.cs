/*
 * Builds a tree of expression fragments (constants, globals, parameters, slicers, fields,
 * datasets, operations, functions, document map, theme constants, report part properties) and
 * edits an expression text box with the value of the selected node. InitializeDvChartEditor and
 * the public Initialize overloads set _report, fill tvFields, build the three-row help grid with
 * PopulateExpressionHelper and disable the buttons. Selecting a node stores its ExpressionNodeInfo
 * in _nodeInfo, which AppendText, InsertText and ReplaceText then read. The buttons are enabled
 * only when that value is non-empty. The help grid shows the node's own syntax, description and
 * example, or falls back to resource strings found by the node's Name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;
using DataSetUtils = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.DataSetUtils;
using DataSet = GrapeCity.ActiveReports.PageReportModel.DataSet;
using System.Text;
using System.ComponentModel.Design.Serialization;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Globalization;
using TextBox = System.Windows.Forms.TextBox;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors
{
	internal sealed partial class ExpressionEditor : UserControl
	{
		static ExpressionEditor()
		{
			// The match is not anchored, so it is found anywhere in a constant's text. For
			// "=Fields!Amount.Value", FieldExpression is "Fields!Amount.Value" (without the "=")
			// and FieldName is "Amount". FillConstantsNode uses both groups.
			constantFieldRegex = new Regex(@"=(?<FieldExpression>Fields\!(?<FieldName>\w+)\.Value)",
				RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);
		}

		public ExpressionEditor(IServiceProvider serviceProvider)
		{
			_serviceProvider = serviceProvider;
			// Within this control, _controlRendering is used only to scale the help-panel height
			// to the current DPI in OnPaint.
			_controlRendering = new ControlRendering(serviceProvider, null);
			InitializeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;
			Paint += OnPaint;
			// Goes through the Expression setter, which also puts the caret after the "=".
			Expression = "=";
		}

		private void OnPaint(object o, PaintEventArgs paintEventArgs)
		{
			// Unsubscribing means the splitter is positioned only on the first paint, when the
			// control has its real size. Later drags by the user are not overwritten.
			Paint -= OnPaint;
			base.OnPaint(paintEventArgs);
			// Leaves the lower panel as tall as defaultExprHelpHeightAt96Dpi after
			// ScaleToCurrentDpiY converts it from 96 DPI. The upper panel gets the rest of the
			// height minus the splitter width.
			splitContainer.SplitterDistance = splitContainer.Height - splitContainer.SplitterWidth - _controlRendering.ScaleToCurrentDpiY(defaultExprHelpHeightAt96Dpi);
		}

		internal void RemoveNode(string nodeName)
		{
			// Searches the whole tree by node text and detaches the first match from its parent
			// node.
			var treeNode = DesignerUtilities.FindByText(tvFields.Nodes, nodeName);
			if (treeNode != null)
				treeNode.Parent.Nodes.Remove(treeNode);
		}

		public void InitializeDvChartEditor(ITypeDescriptorContext context, IDesignerHost host)
		{
			var typeConverter = context.PropertyDescriptor.Converter;
			_report = host.RootComponent as PageReport;
			// Ordinary DV chart properties get the Chart, Operations and Parameters groups.
			// Properties whose converter is DvChartTemplateConverter instead get template tokens
			// plus the text encoding fields that apply to the edited object.
			if (typeConverter.GetType() != typeof(DvChartTemplateConverter))
			{
				var rootElement = XDocument.Parse(CommonResources.ExpressionFields).Root;
				tvFields.Nodes.Add(CreateExpressionNode(rootElement, "Chart", null, null));
				tvFields.Nodes.Add(CreateExpressionNode(rootElement, "Operations", null, null));
				tvFields.Nodes.Add(FillParametersNode());
			}
			else
			{
				var rootElement = XDocument.Parse(CommonResources.ExpressionFields).Root;
				tvFields.Nodes.Add(CreateExpressionNode(rootElement, "Chart Template Tokens", null, null));
				var textEncodings = new List<string>();
				// Plot labels take the parent plot's text encodings that target data points, while
				// a plot takes those with the Default target. Each encoding becomes "{Caption}"
				// from its first field item; for a caption "Sales", the interpolation "{{{...}}}"
				// yields "{Sales}".
				if (context.Instance is PlotLabelsDesigner instance1)
				{
					var textAggregateEncodings = instance1.Parent.Encodings.Texts.Where(n => n.Target == TextEncodingTarget.DataPoints);
					textEncodings = textAggregateEncodings.Select(o => $"{{{o.Field.Items[0].Caption}}}").ToList();
				}
				else
				{
					if (context.Instance is PlotDesigner instance2)
					{
						var textAggregateEncodings = instance2.Component.Encodings.Texts.Where(p => p.Target == TextEncodingTarget.Default);
						textEncodings = textAggregateEncodings.Select(q => $"{{{q.Field.Items[0].Caption}}}").ToList();
					}
				}
				// The group is added only when at least one encoding was found. Each child shows
				// the same text that it inserts.
				if (textEncodings.Count > 0)
				{
					var encodingTreeNode = new TreeNode("Text Encoding Fields");
					foreach (var encoding in textEncodings)
					{
						string textValue;
						var expression = textValue = encoding;

						var encodingTreeNodes = new TreeNode(textValue)
						{
							Tag = new ExpressionNodeInfo(
								expression)
						};
						encodingTreeNode.Nodes.Add(encodingTreeNodes);
					}
					tvFields.Nodes.Add(encodingTreeNode);
				}
			}
			PopulateExpressionHelper();
			EnableExpressionButtons(false);
		}

		/// <summary>
		/// Returns silently, with the tree left empty, when there is no host or no selection
		/// service. When the primary selection is a child of a report item, the owning item is used
		/// to resolve the bound data set.
		/// </summary>
		public void Initialize(IDesignerHost host, ICollection standardValues, string[] filter = null)
		{
			var designerHost = host;
			if (designerHost == null)
				return;
			_report = designerHost.RootComponent as PageReport;
			_ = _report;
			// _report.Report is read without a null check, so the root component is expected to be
			// a PageReport.
			_reportDesigner = designerHost.GetDesigner(_report.Report) as ReportDesigner;
			var service = designerHost.GetService(typeof(ISelectionService)) as ISelectionService;
			if (service == null)
				return;
			var reportItem = service.PrimarySelection as ReportItem;
			if (reportItem == null)
			{
				if (service.PrimarySelection is IReportItemChild primarySelection)
					reportItem = primarySelection.Parent;
			}
			PopulateFieldsTree(reportItem, standardValues, filter);
			PopulateExpressionHelper();
			EnableExpressionButtons(false);
		}

		/// <summary>
		/// Used from a property grid. The property's converter supplies the Constants group unless
		/// ExpressionEditorAttribute sets FillConstants to false. ExpressionNodeFilterAttribute
		/// names the tree nodes to hide.
		/// </summary>
		public void Initialize(ITypeDescriptorContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");
			var attribute = context.PropertyDescriptor?.Attributes[typeof(ExpressionNodeFilterAttribute)] as ExpressionNodeFilterAttribute;
			ICollection standardValues = null;
			var descriptor = context.PropertyDescriptor;
			ReportItem reportItem;
			if (descriptor != null && descriptor.Converter.GetStandardValuesSupported(context))
			{
				var propertyDescriptor = descriptor.Attributes[typeof(ExpressionEditorAttribute)] as ExpressionEditorAttribute;
				if (propertyDescriptor == null || propertyDescriptor.FillConstants)
					standardValues = descriptor.Converter.GetStandardValues(context);
				if (standardValues != null)
					standardValues = standardValues.Cast<object>().Select(b => descriptor.Converter.ConvertToString(context, b)).ToArray();
			}
			// The item is found directly, through an IReportItemChild parent, or through an
			// ICustomItemHost. The host check runs last, so it wins when an instance implements
			// both interfaces.
			reportItem = context.Instance as ReportItem;
			if (reportItem == null)
			{
				if (context.Instance is IReportItemChild instance)
					reportItem = instance.Parent;
				if (context.Instance is ICustomItemHost customItemHost)
					reportItem = customItemHost.CustomReportItem;
			}
			var designerHost = DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost;
			if (designerHost == null)
				return;
			_report = designerHost.RootComponent as PageReport;
			_ = _report;
			_reportDesigner = designerHost.GetDesigner(_report.Report) as ReportDesigner;
			PopulateFieldsTree(reportItem, standardValues, attribute?.Nodes);
			PopulateExpressionHelper();
			EnableExpressionButtons(false);
		}

		/// <summary>
		/// Builds a smaller tree for data set editing: no constants, parameters, data sets or theme
		/// nodes. This overload does not call PopulateExpressionHelper.
		/// </summary>
		internal void Initialize()
		{
			PopulateFieldsTree();
		}

		internal void Initialize(IDataSet ds)
		{
			// Must be set before Initialize so FillFieldsNode lists this data set's fields instead
			// of looking one up from a report item.
			_dataSet = ds;
			Initialize();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void tvFields_AfterSelect(object sender, TreeViewEventArgs e)
		{
			var enable = false;
			// Group nodes without a Tag leave _nodeInfo unchanged, but the buttons are still
			// disabled. Nodes built from the XML always carry a Tag whose Value is empty when the
			// XML has no value element, so selecting them also disables the buttons.
			if (e.Node.Tag != null)
			{
				_nodeInfo = (ExpressionNodeInfo)e.Node.Tag;
				enable = _nodeInfo.Value.Length > 0;
			}
			EnableExpressionButtons(enable);
			UpdateExpressionHelper();
		}

		/// <summary>
		/// Double-click is a shortcut for Append, used only when the node has a non-empty value.
		/// </summary>
		private void tvFields_DoubleClick(object sender, EventArgs e)
		{
			var selectedNode = tvFields.SelectedNode;
			if (selectedNode.Tag == null)
				return;
			_nodeInfo = (ExpressionNodeInfo)selectedNode.Tag;
			if (_nodeInfo.Value.Length > 0)
				AppendText();
		}

		private void btnReplace_Click(object sender, EventArgs e)
		{
			ReplaceText();
		}

		private void btnInsert_Click(object sender, EventArgs e)
		{
			InsertText();
		}

		private void btnAppend_Click(object sender, EventArgs e)
		{
			AppendText();
		}

		public string Expression
		{
			get
			{
				return tbExpression.Text;
			}
			set
			{
				// An empty or null expression is shown as "=" with the caret after it, ready for
				// typing.
				if (string.IsNullOrEmpty(value))
					value = "=";
				tbExpression.Text = ReplaceNewLineSymbols(value);
				if (value == "=")
					tbExpression.SelectionStart = 1;
			}
		}

		/// <summary>
		/// Converts bare "\n" line breaks to Environment.NewLine so a multiline TextBox shows them
		/// as breaks. A string that already contains Environment.NewLine is returned unchanged,
		/// even if it also has bare "\n".
		/// </summary>
		private static string ReplaceNewLineSymbols(string str)
		{
			if (!str.Contains(Environment.NewLine) && str.Contains("\n"))
				return str.Replace("\n", Environment.NewLine);
			return str;
		}

		private void EnableExpressionButtons(bool enable)
		{
			btnAppend.Enabled = enable;
			btnInsert.Enabled = enable;
			btnReplace.Enabled = enable;
		}

		private void AppendText()
		{
			// Appends the value directly, with no separator, then moves the caret to the end.
			tbExpression.AppendText(_nodeInfo.Value);
			tbExpression.SelectionStart = tbExpression.Text.Length;
			tbExpression.Focus();
		}

		private void InsertText()
		{
			// Pads the value with spaces and inserts it at the caret; any selected text is kept.
			// With text "=A", caret 2 and value "B", the result is "=A B " with the caret at 5.
			var newText = string.Format(" {0} ", _nodeInfo.Value);
			var selectionStart = tbExpression.SelectionStart;
			var str = tbExpression.Text.Insert(selectionStart, newText);
			tbExpression.Text = str;
			tbExpression.SelectionStart = selectionStart + newText.Length;
			tbExpression.Focus();
		}

		private void ReplaceText()
		{
			// Discards the whole current expression and replaces it with "=" followed by the
			// value.
			tbExpression.Text = "=" + _nodeInfo.Value;
			tbExpression.SelectionStart = tbExpression.Text.Length;
			tbExpression.Focus();
		}

		/// <summary>
		/// Root groups are added in a fixed order. Slicers appear only when the report designer
		/// enables them. nodesToHide removes matching child nodes from Common Functions and
		/// Document Map by caption, and a "Document Map" entry drops that whole group.
		/// </summary>
		private void PopulateFieldsTree(ReportItem item, ICollection standardValues, string[] nodesToHide = null)
		{
			var reportItem = item;
			var rootElement = XDocument.Parse(CommonResources.ExpressionFields).Root;
			tvFields.Nodes.Add(FillConstantsNode(standardValues));
			tvFields.Nodes.Add(CreateExpressionNode(rootElement, "Globals", ExpressionEditorResources.ExpressionEditorCommonValues, null));
			tvFields.Nodes.Add(FillParametersNode());
			if (_reportDesigner?.SlicersEnabled ?? false)
				tvFields.Nodes.Add(FillSlicersNode());
			tvFields.Nodes.Add(FillFieldsNode(reportItem));
			tvFields.Nodes.Add(FillDatasetsNode());
			tvFields.Nodes.Add(CreateExpressionNode(rootElement, "Operations", null, null));
			tvFields.Nodes.Add(CreateExpressionNode(rootElement, "Common Functions", null, nodesToHide));
			if (nodesToHide == null || !nodesToHide.Contains("Document Map"))
				tvFields.Nodes.Add(CreateExpressionNode(rootElement, "Document Map", ExpressionEditorResources.ExpressionEditorDocumentMap, nodesToHide));
			var node = FillThemeConstantsNode();
			if (node != null)
				tvFields.Nodes.Add(node);
			// Report part properties are offered only for an item that a report part names by
			// ReportItemName.
			if (reportItem == null)
				return;
			var reportPart = _report.Report.ReportParts?.FirstOrDefault(d => d.ReportItemName == reportItem.Name);
			if (reportPart != null)
			{
				tvFields.Nodes.Add(FillReportPartProperties(reportPart));
			}
		}

		private void PopulateFieldsTree()
		{
			var rootElement = XDocument.Parse(CommonResources.ExpressionFields).Root;
			tvFields.Nodes.Add(CreateExpressionNode(rootElement, "Globals", ExpressionEditorResources.ExpressionEditorCommonValues, null));
			// The Fields group is added only when a data set was supplied through
			// Initialize(IDataSet).
			if (_dataSet != null)
				tvFields.Nodes.Add(FillFieldsNode(null));
			tvFields.Nodes.Add(CreateExpressionNode(rootElement, "Operations", null, null));
			tvFields.Nodes.Add(CreateExpressionNode(rootElement, "Common Functions", null, null));
		}

		private TreeNode FillConstantsNode(ICollection constants)
		{
			var node = new TreeNode(ExpressionEditorResources.ExpressionEditorConstants);
			// The Constants group is always returned, even when empty.
			if (constants == null || constants.Count == 0)
				return node;
			foreach (var obj in constants)
			{
				var original = obj.ToString();
				var forTagValue = original;
				var match = constantFieldRegex.Match(original);
				// A constant such as "=Fields!Amount.Value" is shown as "Amount" but inserts
				// "Fields!Amount.Value". Any other constant shows and inserts its own text.
				if (match.Success)
				{
					forTagValue = match.Groups["FieldExpression"].Value;
					original = match.Groups["FieldName"].Value;
				}
				var child = new TreeNode(original);
				var info = new ExpressionNodeInfo(
					forTagValue
				);
				child.Tag = info;
				node.Nodes.Add(child);
			}
			return node;
		}

		private TreeNode FillParametersNode()
		{
			var node = new TreeNode(CommonResources.Parameters);
			if (_report.Report.ReportParameters.Count == 0)
				return node;
			foreach (ReportParameter reportParameter in _report.Report.ReportParameters)
			{
				var child = new TreeNode(reportParameter.Name);
				// For a parameter named "Year", the inserted text is "Parameters!Year.Value".
				var info = new ExpressionNodeInfo(
					string.Format(CultureInfo.InvariantCulture, "Parameters!{0}.Value", reportParameter.Name)
				);
				child.Tag = info;
				node.Nodes.Add(child);
			}
			return node;
		}

		private TreeNode FillSlicersNode()
		{
			var node = new TreeNode(CommonResources.Slicers);
			if (_report.Report.ReportSlicers.Count == 0)
				return node;
			// Each slicer inserts the expression built by FormatSlicerExpression from its name.
			node.Nodes.AddRange(_report.Report.ReportSlicers.Select(a => new TreeNode(a.Name)
			{
				Tag = new ExpressionNodeInfo(FormatSlicerExpression(a.Name))
			}).ToArray());
			return node;
		}

		private TreeNode FillFieldsNode(ReportItem reportItem)
		{
			// An explicitly supplied data set takes priority over the one bound to the report
			// item. With neither, an empty Fields group is returned.
			var dataSet1 = _dataSet ?? GetDataSetFromReport(reportItem);
			var text = CommonResources.Fields;
			if (dataSet1 == null)
				return new TreeNode(text);
			// The group caption is the Fields resource text followed by the data set name in
			// parentheses.
			text = string.Format("{0} ({1})", text, dataSet1.Name);
			var treeNode1 = new TreeNode(text);
			foreach (var field in DesignerUtilities.GetVisibleDataSetFields(_report.Report, dataSet1))
			{
				var child = new TreeNode(field.Name);
				var info = new ExpressionNodeInfo(string.Format(CultureInfo.InvariantCulture, "{0}", DesignerUtilities.GenerateFieldValueExpression(field.Name)));
				child.Tag = info;
				treeNode1.Nodes.Add(child);
			}
			return treeNode1;
		}

		private TreeNode FillReportPartProperties(ReportPart part)
		{
			var node = new TreeNode(ExpressionEditorResources.ReportPartProperties);
			// Report part properties carry their own description and a shared example text, which
			// UpdateExpressionHelper shows instead of resource text.
			node.Nodes.AddRange(part.Properties.Select(c =>
				new TreeNode(c.Name)
				{
					Tag = new ExpressionNodeInfo(
						string.Format(CultureInfo.InvariantCulture, "PartProperties!{0}.Value", c.Name),
						c.Description,
						ExpressionEditorResources.ReportPartExpressionExample)
				}).ToArray());
			return node;
		}

		private IDataSet GetDataSetFromReport(ReportItem reportItem)
		{
			// A data region, or a custom report item flagged as a data region, is its own
			// container; any other item uses its parent. A null item yields a null container.
			var container = !(reportItem is DataRegion) ? ((reportItem is CustomReportItem) && ((CustomReportItem)reportItem).IsDataRegion ? reportItem as IReportComponentContainer : reportItem?.Parent) : reportItem as IReportComponentContainer;
			var dataSetName = DesignerUtilities.GetBoundDataSetName(container);
			if (string.IsNullOrEmpty(dataSetName))
			{
				// When no data set name is bound, the fallback works only if the report has
				// exactly one data set; otherwise no fields are listed.
				if (_report.Report.DataSets.Count != 1)
					return null;
				dataSetName = _report.Report.DataSets[0].Name;
			}
			return _report.Report.DataSets.Cast<DataSet>().FirstOrDefault(b => b.Name == dataSetName);
		}

		private TreeNode FillDatasetsNode()
		{
			var node = new TreeNode(ExpressionEditorResources.ExpressionEditorDatasets);
			foreach (DataSet dataSet in _report.Report.DataSets)
			{
				var isShared = dataSet.SharedDataSet != null;
				// Stops at the first data set that has neither a data source nor a shared data set
				// and returns the group as it is, so later data sets are not listed.
				if (GetDataSource(dataSet) == null && !isShared)
					return node;
				var treeNode1 = new TreeNode(dataSet.Name);
				FillFieldsNodeImpl(treeNode1, dataSet, DatasetsNode);
				node.Nodes.Add(treeNode1);
			}
			return node;
		}

		private void FillFieldsNodeImpl(TreeNode node, DataSet ds, Func<Field, string, TreeNode> fieldsNodeFunc)
		{
			foreach (var field in DesignerUtilities.GetVisibleDataSetFields(_report.Report, ds))
				node.Nodes.Add(fieldsNodeFunc(field, ds.Name));
		}
		private TreeNode DatasetsNode(Field f, string dsName)
		{
			// The tree shows a short form such as "Sum(Amount)". The inserted text aggregates the
			// field value expression scoped to the data set by name, for example data set "Sales"
			// is passed as the quoted second argument.
			var dataSetFieldPrefix = GetDataSetFieldPrefix(f);
			var text1 = string.Format(CultureInfo.InvariantCulture, "{0}({1})", dataSetFieldPrefix, f.Name);
			var text2 = string.Format(CultureInfo.InvariantCulture, "{0}({1}, \"{2}\")", dataSetFieldPrefix, DesignerUtilities.GenerateFieldValueExpression(f.Name), dsName);
			var treeNode1 = new TreeNode(text1);
			var info = new ExpressionNodeInfo(text2, string.Empty);
			treeNode1.Tag = info;
			return treeNode1;
		}

		private TreeNode FillThemeConstantsNode()
		{
			// Returns null, so no Theme group is added, when there is no theme service, no
			// attached theme, or the theme defines no constants.
			var service = ((Component)_report).Site.GetService(typeof(ITheme)) as ITheme;
			if (service == null || !service.ThemeAttached)
				return null;
			var theme = service.Theme;
			if (theme == null || theme.ConstantsDictionary.Count == 0)
				return null;
			var node1 = new TreeNode(ExpressionEditorResources.ExpressionEditorTheme);
			var node2 = new TreeNode(ExpressionEditorResources.ExpressionEditorConstants);
			node1.Nodes.Add(node2);
			foreach (var keyValuePair in theme.ConstantsDictionary)
			{
				// For a constant key "Accent", the inserted text is Theme.Constants("Accent").
				var text = string.Format(CultureInfo.InvariantCulture, "Theme.Constants(\"{0}\")", keyValuePair.Key);
				var child = new TreeNode(keyValuePair.Key)
				{
					Tag = new ExpressionNodeInfo(
					text,
					keyValuePair.Value.Description
					)
				};
				node2.Nodes.Add(child);
			}
			return node1;
		}

		private static TreeNode CreateExpressionNode(XContainer rootElement, string name, string text, string[] nodesToHide = null)
		{
			// Takes the first top-level expressionNode whose name attribute equals the requested
			// group name.
			return CreateNode(rootElement.Elements("expressionNode").FirstOrDefault(e => (string)e.Attribute("name") == name), text, nodesToHide);
		}

		private static TreeNode CreateNode(XElement element, string text, string[] nodefilter = null)
		{
			// A non-empty text overrides the XML caption, which lets callers show localized group
			// captions.
			var caption = string.IsNullOrEmpty(text) ? (string)element.Attribute("caption") : text;
			var str1 = (string)element.Element("value");
			var str2 = (string)element.Element("description");
			var treeNode1 = new TreeNode(caption)
			{
				Tag = new ExpressionNodeInfo(
					str1 ?? string.Empty,
					str2 ?? string.Empty),
				Name = (string)element.Attribute("name")
			};
			var element1 = element.Element("nodes");
			if (element1 != null)
			{
				// Children are built recursively with the same filter, so hidden captions are
				// removed at every depth, not only directly under the group.
				foreach (var treeNode2 in element1.Elements().Select(a => CreateNode(a, null, nodefilter)))
				{
					if (nodefilter == null || !nodefilter.Contains(treeNode2.Text))
						treeNode1.Nodes.Add(treeNode2);
				}
			}
			return treeNode1;
		}

		private void PopulateExpressionHelper()
		{
			_exprHelperTable = new DataTable("Helpers");
			// Takes a snapshot of the string resources for the current UI culture, with
			// parent-culture fallback. UpdateExpressionHelper searches this dictionary for help
			// text.
			_resources = new ComponentResourceManager(typeof(ExpressionEditor)).GetResourceSet(Thread.CurrentThread.CurrentUICulture, true, true).Cast<DictionaryEntry>().
				Where(a => a.Key is string && a.Value is string).ToDictionary(a => (string)a.Key, a => (string)a.Value);

			var dataTableHeaderColumn = new DataColumn("Header", Type.GetType("System.String"));
			var dataTableValueColumn = new DataColumn("Value", Type.GetType("System.String"));

			_exprHelperTable.Columns.Add(dataTableHeaderColumn);
			_exprHelperTable.Columns.Add(dataTableValueColumn);

			// The three rows are Syntax, Description and Example, in that order; PutRowValue
			// addresses them by index 0, 1 and 2.
			var headerRows = _exprHelperTable.NewRow();
			var valueRows = _exprHelperTable.NewRow();
			var otherRow = _exprHelperTable.NewRow();

			_exprHelperTable.Rows.Add(headerRows);
			_exprHelperTable.Rows.Add(valueRows);
			_exprHelperTable.Rows.Add(otherRow);

			exprHelp.DataSource = _exprHelperTable;

			headerRows["Header"] = _resources["TextOfSyntaxRowHeader"];
			valueRows["Header"] = _resources["TextOfDescriptionRowHeader"];
			otherRow["Header"] = _resources["TextOfExampleRowHeader"];

			PutRowValue(0, _resources["DefaultHelperValue"]);
			PutRowValue(1, _resources["DefaultHelperValue"]);
			PutRowValue(2, _resources["DefaultHelperValue"]);

			var fntHeader = exprHelp.Font;
			// The first column holds the row headers, shown bold and right-aligned; the second
			// column wraps and fills the remaining width.
			exprHelp.Columns[0].DefaultCellStyle.Font = new System.Drawing.Font(fntHeader, System.Drawing.FontStyle.Bold);
			exprHelp.Columns[0].DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopRight;

			exprHelp.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells;
			exprHelp.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCells;
			exprHelp.Columns[1].DefaultCellStyle.WrapMode = DataGridViewTriState.True;
			exprHelp.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

			exprHelp.Refresh();
		}

		private void UpdateExpressionHelper()
		{
			string functionName;

			_ = _exprHelperTable.Rows[0];
			_ = _exprHelperTable.Rows[1];
			_ = _exprHelperTable.Rows[2];

			var currentNode = tvFields.SelectedNode;
			// With no node selected, all three rows return to the placeholder text.
			if (currentNode == null)
			{
				PutRowValue(0, _resources["DefaultHelperValue"]);
				PutRowValue(1, _resources["DefaultHelperValue"]);
				PutRowValue(2, _resources["DefaultHelperValue"]);
				return;
			}
			// Whitespace and parentheses are removed from the node Name and the result is
			// lowercased, so a node named "Sum" looks for keys containing ":sum:syntax". The
			// colons around the name keep, for example, ":checksum:syntax" from matching "sum".
			functionName = Regex.Replace(currentNode.Name, @"(\s+|\(|\))", "").ToLower();
			// This "+" node is mapped to the "add" resource key.
			if (currentNode.FullPath == @"Operations\Concatenation\+")
				functionName = "add";
			// Nodes without a Tag give null here, so all three rows fall back to resource lookups.
			var expressionNodeInfo = (ExpressionNodeInfo?)currentNode.Tag;
			var syntax = string.IsNullOrEmpty(expressionNodeInfo?.Syntax) ? _resources.FirstOrDefault(a => a.Key.ToLower().Contains(":" + functionName + ":syntax")).Value : expressionNodeInfo?.Syntax;
			var description = string.IsNullOrEmpty(expressionNodeInfo?.Description) ? _resources.FirstOrDefault(a => a.Key.ToLower().Contains(":" + functionName + ":description")).Value : expressionNodeInfo?.Description;
			var example = string.IsNullOrEmpty(expressionNodeInfo?.Example) ? _resources.FirstOrDefault(a => a.Key.ToLower().Contains(":" + functionName + ":example")).Value : expressionNodeInfo?.Example;

			PutRowValue(0, syntax);
			PutRowValue(1, description);
			PutRowValue(2, example);

			// After the first update, header cells are no longer considered when sizing rows.
			exprHelp.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
			exprHelp.Refresh();
		}

		private static string GetDataSetFieldPrefix(Field f)
		{
			// Numeric fields (Decimal or Integer) are summed; every other result type uses First.
			return f.Value.ResultType == ExpressionResultType.Decimal || f.Value.ResultType == ExpressionResultType.Integer ? "Sum" : "First";
		}

		private DataSource GetDataSource(IDataSet dataSet)
		{
			// A nested data set has no data source of its own, so the data source of its root data
			// set is used instead.
			if (DataSetExtensions.IsNested(dataSet))
				dataSet = DataSetUtils.FindRootDataSet(dataSet, _report.Report.DataSets);
			// Returns null when the data set is null or no data source has the queried name.
			var dataSourceName = dataSet?.Query.DataSourceName;
			return _report.Report.DataSources.FirstOrDefault(b => b.Name == dataSourceName);
		}

		internal static string FormatSlicerExpression(string sliceName)
		{
			return string.Format(CultureInfo.InvariantCulture, "Slicers!{0}.Value", sliceName);
		}

		internal partial struct ExpressionNodeInfo
		{
			public ExpressionNodeInfo(string value, string description = null, string example = null, string syntax = null)
			{
				// Nulls are stored as empty strings, so callers can test Value.Length and
				// string.IsNullOrEmpty without a null check.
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
	}
}
