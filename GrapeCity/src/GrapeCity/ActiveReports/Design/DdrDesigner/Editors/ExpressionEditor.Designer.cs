namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors
{
    using ReportParameter = GrapeCity.ActiveReports.PageReportModel.ReportParameter;
    using DataRow = System.Data.DataRow;
    using GrapeCity.ActiveReports.Design.Resources;
    using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
    using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Data;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml.Linq;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
    using GrapeCity.ActiveReports.Rdl;
    using GrapeCity.ActiveReports.Viewer.Win;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
    using DataSet = GrapeCity.ActiveReports.PageReportModel.DataSet;
    using TextEncodingTarget = GrapeCity.ActiveReports.PageReportModel.DV.TextEncodingTarget;

    partial class ExpressionEditor
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly IControlRendering _controlRendering;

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
        private const int defaultExprHelpHeightAt96Dpi = 70;

        private Dictionary<string, string> _resources;
        private DataTable _exprHelperTable;

        #region Components

        private readonly System.ComponentModel.Container components;

        #endregion Components

        #region Init

        internal struct ExpressionNodeInfo
        {
            private readonly string _value;
            private readonly string _description;
            private readonly string _syntax;
            private readonly string _example;

            public ExpressionNodeInfo(string value, string description = null, string example = null, string syntax = null)
            {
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

        private ExpressionEditor.ExpressionNodeInfo _nodeInfo;
        private PageReport _report;
        private IDataSet _dataSet;

        public ExpressionEditor(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            _controlRendering = new ControlRendering(serviceProvider);

            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;
            Paint += OnPaint;
            Expression = DefaultExpressionText;
        }

        private void OnPaint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            Paint -= OnPaint;
            base.OnPaint(e);
            splitContainer.SplitterDistance = splitContainer.Height - splitContainer.SplitterWidth - _controlRendering.ScaleToCurrentDpiY(defaultExprHelpHeightAt96Dpi);
        }

        internal void RemoveNode(string nodename)
        {
            TreeNode node = ReportDesignHelpers.FindByText(tvFields.Nodes, nodename);
            if (null != node)
                node.Parent.Nodes.Remove(node);
        }

        public void InitializeDvChartEditor(ITypeDescriptorContext context, IDesignerHost host)
        {
            TypeConverter converter = context.PropertyDescriptor.Converter;
            _report = host.RootComponent as PageReport;
            if (converter.GetType() != typeof(DvChartTemplateConverter))
            {
                XElement xml = XDocument.Parse(CommonResources.ExpressionFields).Root;

                tvFields.Nodes.Add(CreateExpressionNode(xml, "Chart"));
                tvFields.Nodes.Add(CreateExpressionNode(xml, "Operations"));
                tvFields.Nodes.Add(FillParametersNode());
            }
            else
            {
                XElement xml = XDocument.Parse(CommonResources.ExpressionFields).Root;

                tvFields.Nodes.Add(CreateExpressionNode(xml, "Chart Template Tokens"));

                List<string> textEncodings = new List<string>();
                if (context.Instance is Designers.DvChart.PlotLabelsDesigner labelsDesigner)
                {
                    textEncodings = labelsDesigner.Parent.Encodings.Texts.Where(item => item.Target == TextEncodingTarget.Label).Select(item => "{" + item.Field.Items[0].Caption + "}").ToList();
                }
                else if (context.Instance is Designers.DvChart.PlotDesigner plotDesigner)
                {
                    textEncodings = plotDesigner.Component.Encodings.Texts.Where(item => item.Target == TextEncodingTarget.ToolTip).Select(item => "{" + item.Field.Items[0].Caption + "}").ToList();
                }

                if(textEncodings.Count > 0)
                {
                    var fieldsNode = new TreeNode("Text Encoding Fields");
                    foreach (string item in textEncodings)
                    {
                        var node = new TreeNode(item) { Tag = new ExpressionNodeInfo(item) };
                        fieldsNode.Nodes.Add(node);
                    }
                    tvFields.Nodes.Add(fieldsNode);

                }
            }

            PopulateExpressionHelper();
            EnableExpressionButtons(false);
        }

        public void Initialize(IDesignerHost host, ICollection constants, string[] nodesFilter = null)
        {
            if (host == null)
                return;
            _report = host.RootComponent as PageReport;
            _reportDesigner = host.GetDesigner(_report.Report) as ReportDesigner;

            var selectionService = host.GetService(typeof(ISelectionService)) as ISelectionService;
            if (selectionService == null)
                return;

            var reportItem = selectionService.PrimarySelection as ReportItem;
            if (reportItem == null)
            {
                var reportChild = selectionService.PrimarySelection as IReportItemChild;
                if (reportChild != null)
                {
                    reportItem = reportChild.Parent;
                }
            }
            PopulateFieldsTree(reportItem, constants, nodesFilter);
            PopulateExpressionHelper();
            EnableExpressionButtons(false);
        }

        public void Initialize(ITypeDescriptorContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }
            ExpressionNodeFilterAttribute filterAttribute = context.PropertyDescriptor?.Attributes[typeof(ExpressionNodeFilterAttribute)] as ExpressionNodeFilterAttribute;
            ICollection constants = null;
            PropertyDescriptor property = context.PropertyDescriptor;
            if (property != null && property.Converter.GetStandardValuesSupported(context))
            {
                var editorAttribute = property.Attributes[typeof(ExpressionEditorAttribute)] as ExpressionEditorAttribute;
                if (editorAttribute == null || editorAttribute.FillConstants)
                {
                    constants = property.Converter.GetStandardValues(context);
                }
                if (constants != null)
                {
                    constants = constants.Cast<object>().Select(o => property.Converter.ConvertToString(context, o)).ToArray();
                }
            }

            var reportItem = context.Instance as ReportItem;
            if (reportItem == null)
            {
                var reportChild = context.Instance as IReportItemChild;
                if (reportChild != null)
                {
                    reportItem = reportChild.Parent;
                }
                var propertyGroup = context.Instance as CustomPropertyGroup;
                if (propertyGroup != null)
                {
                    reportItem = propertyGroup.CustomReportItem;
                }
            }

            var host = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost;
            if (host == null)
                return;
            _report = host.RootComponent as PageReport;
            _reportDesigner = host.GetDesigner(_report.Report) as ReportDesigner;
            PopulateFieldsTree(reportItem, constants, filterAttribute?.Nodes);
            PopulateExpressionHelper();
            EnableExpressionButtons(false);
        }

        internal void Initialize()
        {
            PopulateFieldsTree();
            PopulateExpressionHelper();
        }
        internal void Initialize(IDataSet dataset)
        {
            _dataSet = dataset;
            Initialize();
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

        #region Control initialization

        private void InitializeComponent()
        {
            var expressionEditorTextBoxFont = _controlRendering.ControlInfo(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.LabelEx));
            DataGridViewCellStyle dataGridViewCellStyle = new System.Windows.Forms.DataGridViewCellStyle();

            splitContainer = new SplitContainer();
            tableLayoutPanel = new TableLayoutPanel();
            pnlButtonbar = new FlowLayoutPanel();
            tvFields = new TreeView();
            lblExpression = new LabelEx(_serviceProvider);
            lblField = new LabelEx(_serviceProvider);
            btnInsert = new ButtonEx(_serviceProvider);
            btnAppend = new ButtonEx(_serviceProvider);
            btnReplace = new ButtonEx(_serviceProvider);
            tbExpression = new TextBoxEx(_serviceProvider);
            exprHelp = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)(exprHelp)).BeginInit();
            this.SuspendLayout();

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
            tvFields.Font = expressionEditorTextBoxFont.Font;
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

            var buttonSize = new Size(_controlRendering.ScaleToCurrentDpiX(100), _controlRendering.ScaleToCurrentDpiY(24));
            btnInsert.Name = "btnInsert";
            btnInsert.Width = buttonSize.Width;
            btnInsert.Height = buttonSize.Height;
            btnInsert.TabIndex = 1;
            btnInsert.Text = ExpressionEditorResources.ExpressionEditorInsertButtonText;
            btnInsert.Click += btnInsert_Click;
            btnAppend.Name = "btnAppend";
            btnAppend.Width = buttonSize.Width;
            btnAppend.Height = buttonSize.Height;
            btnAppend.TabIndex = 2;
            btnAppend.Text = ExpressionEditorResources.ExpressionEditorAppendButtonText;
            btnAppend.Click += btnAppend_Click;

            btnReplace.Name = "btnReplace";
            btnReplace.Width = buttonSize.Width;
            btnReplace.Height = buttonSize.Height;
            btnReplace.TabIndex = 0;
            btnReplace.Text = ExpressionEditorResources.ExpressionEditorReplaceButtonText;
            btnReplace.Click += btnReplace_Click;

            pnlButtonbar.AutoSize = true;
            pnlButtonbar.Dock = DockStyle.Top;
            pnlButtonbar.FlowDirection = FlowDirection.TopDown;
            pnlButtonbar.Padding = new Padding(0, 8, 0, 0);
            pnlButtonbar.AccessibleName = "pnlButtonbar";
            pnlButtonbar.Controls.AddRange(new Control[] { btnInsert, btnAppend, btnReplace });

            tableLayoutPanel.Dock = DockStyle.Fill;
            tableLayoutPanel.Name = "tableLayoutPanel";
            tableLayoutPanel.ColumnCount = 3;
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel.RowCount = 2;
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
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
            exprHelp.BackgroundColor = System.Drawing.SystemColors.Control;
            exprHelp.BorderStyle = System.Windows.Forms.BorderStyle.None;
            exprHelp.CellBorderStyle = DataGridViewCellBorderStyle.None;
            exprHelp.ColumnHeadersVisible = false;
            dataGridViewCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle.Font = Font = expressionEditorTextBoxFont.Font;
            dataGridViewCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle.SelectionBackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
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
            ((System.ComponentModel.ISupportInitialize)(exprHelp)).EndInit();
            this.ResumeLayout(false);
        }

        public static Regex constantFieldRegex = new Regex(
            @"=(?<FieldExpression>Fields\!(?<FieldName>\w+)\.Value)",
             RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant
        );

        private void PopulateFieldsTree(ReportItem item, ICollection constants, string[] nodesFilter = null)
        {
            ReportItem reportItem = item;
            XElement xml = XDocument.Parse(CommonResources.ExpressionFields).Root;

            tvFields.Nodes.Add(FillConstantsNode(constants));
            tvFields.Nodes.Add(CreateExpressionNode(xml, "Globals", ExpressionEditorResources.ExpressionEditorCommonValues));
            tvFields.Nodes.Add(FillParametersNode());
            if (_reportDesigner?.SlicersEnabled == true)
            {
                tvFields.Nodes.Add(FillSlicersNode());
            }
            tvFields.Nodes.Add(FillFieldsNode(reportItem));
            tvFields.Nodes.Add(FillDatasetsNode());
            tvFields.Nodes.Add(CreateExpressionNode(xml, "Operations"));
            tvFields.Nodes.Add(CreateExpressionNode(xml, "Common Functions", null, nodesFilter));
            if (nodesFilter == null || !nodesFilter.Contains("Document Map"))
            {
                tvFields.Nodes.Add(CreateExpressionNode(xml, "Document Map", ExpressionEditorResources.ExpressionEditorDocumentMap, nodesFilter));
            }

            var themeNode = FillThemeConstantsNode();
            if (themeNode != null)
                tvFields.Nodes.Add(themeNode);

            if (reportItem == null)
                return;

            string reportItemName = reportItem.Name;
            ReportPart reportPart = _report.Report.ReportParts?.FirstOrDefault(by => by.ReportItemName == reportItemName);
            if (reportPart != null)
            {
                tvFields.Nodes.Add(FillReportPartProperties(reportPart));
            }
        }

        private void PopulateFieldsTree()
        {
            XElement xml = XDocument.Parse(CommonResources.ExpressionFields).Root;

            tvFields.Nodes.Add(CreateExpressionNode(xml, "Globals", ExpressionEditorResources.ExpressionEditorCommonValues));
            if (_dataSet != null)
            {
                tvFields.Nodes.Add(FillFieldsNode(null));
            }
            tvFields.Nodes.Add(CreateExpressionNode(xml, "Operations"));
            tvFields.Nodes.Add(CreateExpressionNode(xml, "Common Functions"));
        }

        private TreeNode FillConstantsNode(ICollection constants)
        {
            var constantsNode = new TreeNode(ExpressionEditorResources.ExpressionEditorConstants);
            if (constants == null || constants.Count == 0)
                return constantsNode;

            IEnumerator constEnum = constants.GetEnumerator();
            while (constEnum.MoveNext())
            {
                string constantValue = constEnum.Current.ToString();
                string constantName = constantValue;
                Match m = constantFieldRegex.Match(constantValue);
                if (m.Success)
                {
                    constantValue = m.Groups["FieldExpression"].Value;
                    constantName = m.Groups["FieldName"].Value;
                }
                var node = new TreeNode(constantName);
                var nodeinfo = new ExpressionNodeInfo(constantValue);
                node.Tag = nodeinfo;
                constantsNode.Nodes.Add(node);
            }

            return constantsNode;
        }

        private TreeNode FillParametersNode()
        {
            var parameterNode = new TreeNode(CommonResources.Parameters);
            if (_report.Report.ReportParameters.Count == 0)
                return parameterNode;

            foreach (ReportParameter parameter in _report.Report.ReportParameters)
            {
                var node = new TreeNode(parameter.Name);
                var nodeinfo = new ExpressionNodeInfo(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Parameters!{0}.Value", parameter.Name
                    )
                );
                node.Tag = nodeinfo;
                parameterNode.Nodes.Add(node);
            }
            return parameterNode;
        }

        private TreeNode FillSlicersNode()
        {
            var slicersNode = new TreeNode(CommonResources.Slicers);
            if (_report.Report.ReportSlicers.Count == 0)
                return slicersNode;

            slicersNode.Nodes.AddRange(_report.Report.ReportSlicers.Select((a) => new TreeNode(a.Name) { Tag = new ExpressionNodeInfo(FormatSlicerExpression(a.Name)) }).ToArray());
            return slicersNode;
        }

        TreeNode FillFieldsNode(ReportItem item)
        {
            IDataSet dataset = _dataSet ?? GetDataSetFromReport(item);
            string fieldsNodeName = CommonResources.Fields;
            if (dataset == null)
                return new TreeNode(fieldsNodeName);
            fieldsNodeName = $"{fieldsNodeName} ({dataset.Name})";
            var fieldsNode = new TreeNode(fieldsNodeName);

            foreach (Field field in ReportDesignHelpers.GetVisibleDataSetFields(_report.Report, dataset))
            {
                var node = new TreeNode(field.Name);
                var nodeinfo = new ExpressionNodeInfo(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "{0}", ReportDesignHelpers.GenerateFieldValueExpression(field.Name)
                    )
                );
                node.Tag = nodeinfo;
                fieldsNode.Nodes.Add(node);
            }

            return fieldsNode;
        }

        private TreeNode FillReportPartProperties(ReportPart reportPart)
        {
            var reportPartProperties = new TreeNode(ExpressionEditorResources.ReportPartProperties);
            reportPartProperties.Nodes.AddRange(
                reportPart.Properties.Select(reportPartProperty =>
                    new TreeNode(reportPartProperty.Name)
                    {
                        Tag = new ExpressionNodeInfo(
                                  string.Format(CultureInfo.InvariantCulture,
                                                "PartProperties!{0}.Value", reportPartProperty.Name),
                                               reportPartProperty.Description,
                                               ExpressionEditorResources.ReportPartExpressionExample
                        )
                    }).ToArray()
            );
            return reportPartProperties;
        }

        private IDataSet GetDataSetFromReport(ReportItem item)
        {
            IReportComponentContainer container = (item is DataRegion) ? item as IReportComponentContainer :
                                                  (
                                                      (item is CustomReportItem && (item as CustomReportItem).IsDataRegion) ? item as IReportComponentContainer :
                                                                                                                              item?.Parent
                                                  );
            string dataSetName = ReportDesignHelpers.GetBoundDataSetName(container);
            if (string.IsNullOrEmpty(dataSetName))
            {
                if (_report.Report.DataSets.Count != 1) return null;
                dataSetName = _report.Report.DataSets[0].Name;
            }
            return _report.Report.DataSets.Cast<DataSet>().FirstOrDefault(ds => ds.Name == dataSetName);
        }

        private TreeNode FillDatasetsNode()
        {
            var dataSetsNode = new TreeNode(ExpressionEditorResources.ExpressionEditorDatasets);
            foreach (DataSet ds in _report.Report.DataSets)
            {
                bool isSharedDataset = ds.SharedDataSet != null;

                DataSource ds1 = GetDataSource(ds);
                if (ds1 == null && !isSharedDataset)
                    return dataSetsNode;

                var fieldsNode = new TreeNode(ds.Name);
                FillFieldsNodeImpl(fieldsNode, ds, (f, name) => DatasetsNode(f, name));
                dataSetsNode.Nodes.Add(fieldsNode);
            }
            return dataSetsNode;
        }

        private void FillFieldsNodeImpl(TreeNode node, DataSet ds, Func<Field, string, TreeNode> getTreeNodeFunc)
        {
            foreach (Field f in ReportDesignHelpers.GetVisibleDataSetFields(_report.Report, ds))
            {
                node.Nodes.Add(getTreeNodeFunc(f, ds.Name));
            }
        }

        private TreeNode FillThemeConstantsNode()
        {
            var service = _report.Site.GetService(typeof(GrapeCity.ActiveReports.Rdl.Themes.ITheme));
            var themeProvider = service as GrapeCity.ActiveReports.Rdl.Themes.ITheme;
            if (!(themeProvider?.ThemeAttached ?? false))
            {
                return null;
            }
            Rdl.Themes.Theme theme = themeProvider.Theme;
            if (theme == null || theme.ConstantsDictionary.Count == 0) return null;

            var themeNode = new TreeNode(ExpressionEditorResources.ExpressionEditorTheme);
            var constNode = new TreeNode(ExpressionEditorResources.ExpressionEditorConstants);
            themeNode.Nodes.Add(constNode);

            foreach (var themeConst in theme.ConstantsDictionary)
            {
                string expr = string.Format(CultureInfo.InvariantCulture, "Theme.Constants(\"{0}\")", themeConst.Key);
                var node = new TreeNode(themeConst.Key)
                {
                    Tag = new ExpressionNodeInfo(expr, themeConst.Value.Description)
                };
                constNode.Nodes.Add(node);
            }
            return themeNode;
        }

        private DataSource GetDataSource(IDataSet ds)
        {
            if (Rdl.Model.DataSetExtensions.IsNested(ds))
                ds = Designers.DataSet.DataSetUtils.FindRootDataSet(ds, _report.Report.DataSets);
            string dataSourceName = ds?.Query.DataSourceName;
            return _report.Report.DataSources.FirstOrDefault(ds1 => ds1.Name == dataSourceName);
        }

        private TreeNode DatasetsNode(Field f, string dataset)
        {
            string datasetPrefix = GetDataSetFieldPrefix(f);

            string nodeName = string.Format(
                CultureInfo.InvariantCulture,
                "{0}({1})", datasetPrefix, f.Name
            );
            string nodeValue = string.Format(
                CultureInfo.InvariantCulture,
                "{0}({1}, \"{2}\")", datasetPrefix, ReportDesignHelpers.GenerateFieldValueExpression(f.Name), dataset
            );

            var node = new TreeNode(nodeName);
            var nodeinfo = new ExpressionNodeInfo(nodeValue, string.Empty);
            node.Tag = nodeinfo;

            return node;
        }

        internal static string FormatSlicerExpression(string slicerName)
        {
            return string.Format(
                                    CultureInfo.InvariantCulture,
                                    "Slicers!{0}.Value", slicerName
                                );
        }

        private static TreeNode CreateExpressionNode(XContainer xml, string name, string nodeText = null, string[] nodesFilter = null)
        {
            return CreateNode(
                xml.Elements("expressionNode")
                   .FirstOrDefault(by => (string)by.Attribute("name") == name),
                nodeText,
                nodesFilter
            );
        }

        private static TreeNode CreateNode(XElement element, string nameText, string[] nodefilter = null)
        {
            string nodeName = string.IsNullOrEmpty(nameText) ? (string)element.Attribute("caption") : nameText;
            string nodevalue = (string)element.Element("value");
            string nodedesc = (string)element.Element("description");

            var node = new TreeNode(nodeName)
            {
                Tag = new ExpressionNodeInfo(nodevalue ?? string.Empty, description: nodedesc ?? string.Empty),
                Name = (string)element.Attribute("name")
            };

            XElement nodes = element.Element("nodes");
            if (nodes != null)
            {
                foreach (TreeNode tnode in
                         from treeNode in nodes.Elements()
                         select CreateNode(treeNode, null, nodefilter))
                {
                    if (nodefilter == null || !nodefilter.Contains(tnode.Text))
                    {
                        node.Nodes.Add(tnode);
                    }
                }
            }

            return node;
        }

        private void PopulateExpressionHelper()
        {
            _exprHelperTable = new DataTable("Helpers");
            var resourceManager = new ComponentResourceManager(typeof(ExpressionEditor));
            var rs = resourceManager.GetResourceSet(Thread.CurrentThread.CurrentUICulture, true, true);
            _resources = rs.Cast<DictionaryEntry>().Where(a => a.Key is string && a.Value is string).ToDictionary(a => (string)a.Key, a => (string)a.Value);

            DataColumn headers = new DataColumn("Header", Type.GetType("System.String"));
            DataColumn values = new DataColumn("Value", Type.GetType("System.String"));

            _exprHelperTable.Columns.Add(headers);
            _exprHelperTable.Columns.Add(values);

            DataRow syntaxRow = _exprHelperTable.NewRow();
            DataRow descriptionRow = _exprHelperTable.NewRow();
            DataRow exampleRow = _exprHelperTable.NewRow();
            _exprHelperTable.Rows.Add(syntaxRow);
            _exprHelperTable.Rows.Add(descriptionRow);
            _exprHelperTable.Rows.Add(exampleRow);

            exprHelp.DataSource = _exprHelperTable;

            syntaxRow["Header"] = _resources["TextOfSyntaxRowHeader"];
            descriptionRow["Header"] = _resources["TextOfDescriptionRowHeader"];
            exampleRow["Header"] = _resources["TextOfExampleRowHeader"];
            PutRowValue(0, _resources["DefaultHelperValue"]);
            PutRowValue(1, _resources["DefaultHelperValue"]);
            PutRowValue(2, _resources["DefaultHelperValue"]);

            Font helpFont = exprHelp.Font;
            exprHelp.Columns[0].DefaultCellStyle.Font = new Font(helpFont, FontStyle.Bold);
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

            DataRow syntaxRow = _exprHelperTable.Rows[0];
            DataRow descriptionRow = _exprHelperTable.Rows[1];
            DataRow exampleRow = _exprHelperTable.Rows[2];

            TreeNode selectedNode = tvFields.SelectedNode;

            if (selectedNode != null)
            {
                functionName = Regex.Replace(selectedNode.Name, @"(\s+|\(|\))", "").ToLower();

                if (selectedNode.FullPath == @"Operations\Concatenation\+")
                {
                    functionName = "add";
                }
            }
            else
            {
                PutRowValue(0, _resources["DefaultHelperValue"]);
                PutRowValue(1, _resources["DefaultHelperValue"]);
                PutRowValue(2, _resources["DefaultHelperValue"]);
                return;
            }

            var nodeInfo = (ExpressionNodeInfo?)selectedNode.Tag;

            string syntaxText = string.IsNullOrEmpty(nodeInfo?.Syntax) ?
                _resources.FirstOrDefault(a => a.Key.ToLower().Contains(":" + functionName + ":syntax")).Value : nodeInfo?.Syntax;
            string descriptionText = string.IsNullOrEmpty(nodeInfo?.Description) ? _resources.FirstOrDefault(a => a.Key.ToLower().Contains(":" + functionName + ":description")).Value : nodeInfo?.Description;
            string exampleText = string.IsNullOrEmpty(nodeInfo?.Example) ? _resources.FirstOrDefault(a => a.Key.ToLower().Contains(":" + functionName + ":example")).Value : nodeInfo?.Example;

            PutRowValue(0, syntaxText);
            PutRowValue(1, descriptionText);
            PutRowValue(2, exampleText);

            exprHelp.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
            exprHelp.Refresh();
        }

        private void PutRowValue(int rowIndex, string text)
        {
            CurrencyManager cm = (CurrencyManager)exprHelp.BindingContext[exprHelp.DataSource];
            cm.SuspendBinding();
            _exprHelperTable.Rows[rowIndex]["Value"] = text;
            if (string.IsNullOrEmpty(text))
            {
                _exprHelperTable.Rows[rowIndex]["Value"] = _resources["DefaultHelperValue"];
                // Mono's grid refuses to hide the row at the currency manager's position, suspended
                // or not: there that row stays shown with the default text.
                try { exprHelp.Rows[rowIndex].Visible = false; }
                catch (InvalidOperationException) { }
            }
            else { exprHelp.Rows[rowIndex].Visible = true; }
            cm.ResumeBinding();
        }

        #endregion Control initialization

        #endregion Init

        #region Events

        private void tvFields_AfterSelect(object sender, TreeViewEventArgs e)
        {
            bool enabled = false;
            if (e.Node.Tag != null)
            {
                _nodeInfo = (ExpressionNodeInfo)e.Node.Tag;
                enabled = _nodeInfo.Value.Length > 0;
            }
            EnableExpressionButtons(enabled);
            UpdateExpressionHelper();
        }

        private void tvFields_DoubleClick(object sender, EventArgs e)
        {
            TreeNode node = tvFields.SelectedNode;
            if (node?.Tag == null) return;
            _nodeInfo = (ExpressionNodeInfo)node.Tag;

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

        #endregion Events

        #region Properties

        public string Expression
        {
            get
            {
                return tbExpression.Text;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    value = DefaultExpressionText;
                
                //Handling cases when the expression is imported from rdl file; when the loaded report has another type of new-line symbol
                tbExpression.Text = ReplaceNewLineSymbols(value);
                if (value == DefaultExpressionText)
                    tbExpression.SelectionStart = 1;
            }
        }

        private static string ReplaceNewLineSymbols(string text)
        {
            if (!text.Contains(Environment.NewLine))
                if (text.Contains(RichTextBoxNewLine))
                    return text.Replace(RichTextBoxNewLine, Environment.NewLine);
            return text;
        }

        #endregion Properties

        #region Methods

        private void EnableExpressionButtons(bool enable)
        {
            btnAppend.Enabled = enable;
            btnInsert.Enabled = enable;
            btnReplace.Enabled = enable;
        }

        private void AppendText()
        {
            tbExpression.AppendText(_nodeInfo.Value);
            tbExpression.SelectionStart = tbExpression.Text.Length;
            tbExpression.Focus();
        }

        private void InsertText()
        {
            var textToInsert = $" {_nodeInfo.Value} ";
            int caretPosition = tbExpression.SelectionStart;
            var result = tbExpression.Text.Insert(caretPosition, textToInsert);

            tbExpression.Text = result;
            tbExpression.SelectionStart = caretPosition + textToInsert.Length;
            tbExpression.Focus();
        }

        private void ReplaceText()
        {
            tbExpression.Text = DefaultExpressionText + _nodeInfo.Value;
            tbExpression.SelectionStart = tbExpression.Text.Length;
            tbExpression.Focus();
        }

        private static string GetDataSetFieldPrefix(Field field)
        {
            var type = field.Value.ResultType;
            if (type == GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.Integer || type == GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.Float)
                return "Sum";
            return "First";
        }
        #endregion Methods

    }
}
