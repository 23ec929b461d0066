/*
 * Builds a data visualizer expression in a dialog: the user picks a visualizer kind in a combo
 * box, and a DataVisualizerPanel edits its settings and produces the expression text. Each
 * constructor, one working from a property-grid context and one from a designer host, resolves the
 * expression evaluator and the report item, using the parent of an IReportItemChild as a fallback.
 * They then call InitializeForm, which builds the controls and fills the combo with the kinds
 * allowed for the return type. Assigning Expression parses an existing function call, selects the
 * matching kind and hands the call's arguments to the panel. Reading Expression asks the panel's
 * selected visualizer. A change in the combo switches the panel through its SelectedValueChanged
 * handler.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal sealed partial class DataVisualizerForm : Form
    {
        /// <summary>
        /// On this path _host stays null, so PromptForExpressionInfo takes its context branch. The
        /// context must not be null because Instance is read from it.
        /// </summary>
        internal DataVisualizerForm(ITypeDescriptorContext context, IServiceProvider serviceProvider, DataVisualizerReturnType dataVisualizerReturnType)
        {
            _context = context;
            _serviceProvider = serviceProvider;
            // The evaluator and report item must be resolved before InitializeForm, because
            // InitializeComponent passes both to the DataVisualizerPanel constructor.
            _expressionEvaluator = DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
            _reportItem = context.Instance as ReportItem;
            if (_reportItem == null)
            {
                var ds = context.Instance as IReportItemChild;
                if (ds != null)
                {
                    _reportItem = ds.Parent;
                };
            }
            InitializeForm(dataVisualizerReturnType);
        }

        /// <summary>
        /// On this path _context stays null, so PromptForExpressionInfo uses the host's services
        /// instead.
        /// </summary>
        internal DataVisualizerForm(IDesignerHost host, DataVisualizerReturnType dataVisualizerReturnType)
        {
            _serviceProvider = host;
            _host = host;
            _expressionEvaluator = host.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService;
            // Without a selection service, or when the primary selection is neither kind of item,
            // _reportItem stays null.
            var s = host.GetService(typeof(ISelectionService)) as ISelectionService;
            if (s != null)
            {
                _reportItem = s.PrimarySelection as ReportItem;
                if (_reportItem == null)
                {
                    var ds = s.PrimarySelection as IReportItemChild;
                    if (ds != null)
                    {
                        _reportItem = ds.Parent;
                    };
                }
            }
            InitializeForm(dataVisualizerReturnType);
        }

        /// <summary>
        /// A Color return type offers only ColorScale, while any other return type offers the five
        /// non-color kinds. Setting SelectedIndex to 0 afterwards goes through the change handler,
        /// so the panel starts on the first listed kind.
        /// </summary>
        private void InitializeForm(DataVisualizerReturnType dataVisualizerReturnType)
        {
            this.InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;
            cbVisualizerType.Items.Clear();
            if (dataVisualizerReturnType == DataVisualizerReturnType.Color)
            {
                cbVisualizerType.Items.Add(ColorScale);
            }
            else
            {
                cbVisualizerType.Items.Add(IconSet);
                cbVisualizerType.Items.Add(RangeBar);
                cbVisualizerType.Items.Add(DataBar);
                cbVisualizerType.Items.Add(Gradient);
                cbVisualizerType.Items.Add(Hatch);
            }
            cbVisualizerType.SelectedIndex = 0;
            // KeyPreview lets the form see keys before its child controls do.
            KeyPreview = true;
        }

        internal string SelectedItem
        {
            get
            {
                return (string)cbVisualizerType.SelectedItem;
            }
            set
            {
                cbVisualizerType.SelectedItem = value;
            }
        }

        internal string Expression
        {
            get
            {
                // Returns an empty string only when the panel has not been created yet.
                if (_dataVisualizerPanel != null)
                    return _dataVisualizerPanel.SelectedVisualizer.GetExpression();
                return string.Empty;
            }
            set
            {
                // Input that does not parse to a function call is ignored and leaves the form as
                // it was. A null value throws at the Trim call.
                FunctionExpressionInfo expressionInfo = ExpressionInfo.Parse(value.Trim(' ')) as FunctionExpressionInfo;
                if (expressionInfo == null)
                    return;
                InitFormData(expressionInfo.MethodName, expressionInfo.Arguments);
            }
        }

        /// <summary>
        /// Function names are matched case-insensitively, and each name requires a specific
        /// argument count. An unknown name or a wrong count changes nothing. For example,
        /// ColorScale3 with 7 arguments selects ColorScale, while ColorScale3 with 5 arguments is
        /// ignored.
        /// </summary>
        private void InitFormData(string functionName, ExpressionInfo[] args)
        {
            if (functionName.Equals("iconset", StringComparison.InvariantCultureIgnoreCase))
            {
                if (args.Length == 6)
                {
                    cbVisualizerType.SelectedItem = IconSet;
                    // The selection changes first so that the change handler has switched the
                    // panel before SelectedVisualizer receives the arguments.
                    _dataVisualizerPanel.SelectedVisualizer.SetExpression(args, null);
                }
            }
            else if (functionName.Equals("colorscale2", StringComparison.InvariantCultureIgnoreCase))
            {
                if (args.Length == 5)
                {
                    cbVisualizerType.SelectedItem = ColorScale;
                    _dataVisualizerPanel.SelectedVisualizer.SetExpression(args, null);
                }
            }
            else if (functionName.Equals("colorscale3", StringComparison.InvariantCultureIgnoreCase))
            {
                if (args.Length == 7)
                {
                    cbVisualizerType.SelectedItem = ColorScale;
                    _dataVisualizerPanel.SelectedVisualizer.SetExpression(args, null);
                }
            }
            else if (functionName.Equals("databar", StringComparison.InvariantCultureIgnoreCase))
            {
                // DataBar accepts any count from 5 through 8, unlike the exact counts required
                // elsewhere.
                if (args.Length >= 5 && args.Length <= 8)
                {
                    cbVisualizerType.SelectedItem = DataBar;
                    _dataVisualizerPanel.SelectedVisualizer.SetExpression(args, null);
                }
            }
            else if (functionName.Equals("rangebar", StringComparison.InvariantCultureIgnoreCase))
            {
                if (args.Length == 7 || args.Length == 5)
                {
                    cbVisualizerType.SelectedItem = RangeBar;
                    // RangeBar and RangeBarProgress share one visualizer. The name passed as the
                    // second argument tells it which form the arguments take.
                    _dataVisualizerPanel.SelectedVisualizer.SetExpression(args, "rangebar");
                }
            }
            else if (functionName.Equals("rangebarprogress", StringComparison.InvariantCultureIgnoreCase))
            {
                if (args.Length == 7 || args.Length == 9)
                {
                    cbVisualizerType.SelectedItem = RangeBar;
                    _dataVisualizerPanel.SelectedVisualizer.SetExpression(args, "rangebarprogress");
                }
            }
            else if (functionName.Equals("gradient", StringComparison.InvariantCultureIgnoreCase))
            {
                if (args.Length == 3)
                {
                    cbVisualizerType.SelectedItem = Gradient;
                    _dataVisualizerPanel.SelectedVisualizer.SetExpression(args, "gradient");
                }
            }
            else if (functionName.Equals("hatch", StringComparison.InvariantCultureIgnoreCase))
            {
                if (args.Length == 3)
                {
                    cbVisualizerType.SelectedItem = Hatch;
                    _dataVisualizerPanel.SelectedVisualizer.SetExpression(args, "hatch");
                }
            }
        }

        /// <summary>
        /// Prefixes "=" and parses the result. A constant comes back with its surrounding double
        /// quotes stripped, so the literal "Red" becomes Red. Anything else keeps the leading "=".
        /// </summary>
        private static string ConvertFromExpression(string value)
        {
            if (ExpressionInfo.FromString("=" + value).IsConstant)
            {
                return value.Trim('"');
            }
            return "=" + value;
        }

        /// <summary>
        /// A null input is shown as an empty expression. Cancel returns the original input
        /// unchanged, which may be null, while any other result returns the edited text.
        /// </summary>
        private string PromptForExpressionInfo(string expressionInfo)
        {
            ExpressionForm form;
            IUIService uiService;

            if (_context != null)
            {
                form = new ExpressionForm(_context, _serviceProvider);
                uiService = DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IUIService), _context) as IUIService;
            }
            else
            {
                form = new ExpressionForm(_host);
                uiService = _host.GetService(typeof(IUIService)) as IUIService;
            }

            if (expressionInfo == null)
            {
                form.Expression = string.Empty;
            }
            else
            {
                form.Expression = expressionInfo;
            }

            DialogResult result = uiService.ShowDialog(form);
            if (result == DialogResult.Cancel)
                return expressionInfo;

            return form.Expression;
        }

        private void cbVisualizerType_SelectionChange(object sender, EventArgs e)
        {
            _dataVisualizerPanel.SetVisualizer(cbVisualizerType.SelectedItem.ToString());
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

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Tooltips owned by the panel are cleared before the base close handling runs.
            _dataVisualizerPanel.ClearTooltips();
            base.OnFormClosed(e);
        }

        /// <summary>
        /// The combo, label, visualizer panel and button row occupy rows 1, 0, 2 and 3 of the outer
        /// table. The panel is created here, so the evaluator and report item fields must already
        /// be set. OK and Cancel carry DialogResult values that close the modal dialog with that
        /// result.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataVisualizerForm));
            this.cbVisualizerType = new ComboBoxEx(_serviceProvider);
            this.tlpDialogButtons = new TableLayoutPanel();
            this.tlpOuterControls = new TableLayoutPanel();
            this.label1 = new LabelEx(_serviceProvider);
            this.btnCancel = new ButtonEx(_serviceProvider);
            this.btnOk = new ButtonEx(_serviceProvider);
            this.tlpOuterControls.SuspendLayout();
            this.tlpDialogButtons.SuspendLayout();
            this.SuspendLayout();
            //
            // cbVisualizerType
            //
            this.cbVisualizerType.AutoDropDownWidth = true;
            this.cbVisualizerType.DrawMode = DrawMode.OwnerDrawVariable;
            this.cbVisualizerType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbVisualizerType.Flat = true;
            resources.ApplyResources(this.cbVisualizerType, "cbVisualizerType");
            this.cbVisualizerType.FormattingEnabled = true;
            this.cbVisualizerType.ImageList = null;
            this.cbVisualizerType.Indentions = 0;
            this.cbVisualizerType.Name = "cbVisualizerType";
            this.cbVisualizerType.UseFirstImage = false;
            this.cbVisualizerType.SelectedValueChanged += new EventHandler(this.cbVisualizerType_SelectionChange);
            //
            // tlpDialogButtons
            //
            resources.ApplyResources(this.tlpDialogButtons, "tlpDialogButtons");
            this.tlpDialogButtons.Name = "tlpDialogButtons";

            this.tlpDialogButtons.Controls.Add(this.btnOk, 0, 0);
            this.tlpDialogButtons.Controls.Add(this.btnCancel, 1, 0);

            ////
            /// tlpOuterControls
            ///
            resources.ApplyResources(this.tlpOuterControls, "tlpOuterControls");
            this.tlpOuterControls.Controls.Add(this.cbVisualizerType, 0, 1);
            this.tlpOuterControls.Controls.Add(this.label1, 0, 0);
            this.tlpOuterControls.Controls.Add(this.tlpDialogButtons, 0, 3);
            this.tlpOuterControls.Name = "tlpOuterControls";
            //
            // label1
            //
            resources.ApplyResources(this.label1, "label1");
            this.label1.BorderEdges = Edges.All;
            this.label1.BorderEdgeStyle = EdgeStyle.None;
            this.label1.Indentions = 0;
            this.label1.Name = "label1";
            this.label1.Text = CommonResources.DataVisualizerFormHeadingLabel;
            //
            // btnCancel
            //
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.BackColor = System.Drawing.Color.Transparent;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Indentions = 0;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = CommonResources.DataVisualizerFormCancelButtonText;
            this.btnCancel.UseVisualStyleBackColor = true;
            //
            // btnOk
            //
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.BackColor = System.Drawing.Color.Transparent;
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Indentions = 0;
            this.btnOk.Name = "btnOk";
            this.btnOk.Text = CommonResources.DataVisualizerFormOKButtonText;
            this.btnOk.UseVisualStyleBackColor = true;
            //
            // data visualizer controls panel
            //
            this._dataVisualizerPanel = new DataVisualizerPanel(this._serviceProvider, this._expressionEvaluator, this._reportItem);
            this.tlpOuterControls.Controls.Add(this._dataVisualizerPanel, 0, 2);
            //
            // DataVisualizerForm
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tlpOuterControls);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "DataVisualizerForm";
            this.ShowInTaskbar = false;
            this.tlpOuterControls.ResumeLayout(false);
            this.tlpOuterControls.PerformLayout();
            this.tlpDialogButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Escape closes the form, which ends a modal dialog with DialogResult.Cancel. The key is
        /// still passed to the base handler afterwards.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                this.Close();
            }
            return base.ProcessDialogKey(keyData);
        }
    }
}
