/*
 * Shows a small dialog in which the user picks a data visualizer kind and edits its settings, and
 * turns them into an expression string or loads them back from one. Both constructors store the
 * service provider, expression evaluator and report item before calling InitializeForm, because
 * InitializeComponent passes those fields to the child controls and the DataVisualizerPanel.
 * Changing the combo box selection tells the panel which visualizer to show. The Expression setter
 * parses a function call, selects the matching kind and hands the arguments to that visualizer.
 * The getter reads the current visualizer's expression back.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Windows.Forms;
    using System.Drawing;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    using GrapeCity.ActiveReports.Core.Rendering;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers;
    using GrapeCity.ActiveReports.Design.Resources;
    using GrapeCity.ActiveReports.Viewer.Win;
    using System.Drawing.Design;
    using System.Windows.Forms.Design;
    using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.Enterprise.Data.Expressions;

    internal sealed class DataVisualizerForm : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private readonly IContainer components;
        private ComboBoxEx cbVisualizerType;
        private TableLayoutPanel tlpDialogButtons;
        private TableLayoutPanel tlpOuterControls;
        private LabelEx label1;
        private ButtonEx btnCancel;
        private ButtonEx btnOk;

        /// <summary>
        /// Set once by the constructor and handed to the panel in InitializeComponent, so it must
        /// be assigned before InitializeForm runs.
        /// </summary>
        private readonly IExpressionEvaluatorService _expressionEvaluator;
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Null when the form is built from a designer host; PromptForExpressionInfo uses this to
        /// choose how to build its ExpressionForm.
        /// </summary>
        private readonly ITypeDescriptorContext _context;
        private readonly IDesignerHost _host;
        private readonly ReportItem _reportItem;
        private DataVisualizerPanel _dataVisualizerPanel;
       
        /// <summary>
        /// These display strings fill the combo box and are also the keys passed to
        /// DataVisualizerPanel.SetVisualizer, so they must match the names the panel handles.
        /// </summary>
        private const string ColorScale = "Color Scale";
        private const string IconSet = "Icon Set";
        private const string RangeBar = "Range Bar";
        private const string DataBar = "Data Bar";
        private const string Gradient = "Gradient";
        private const string Hatch = "Hatch";
        
        /// <summary>
        /// Builds the form from a property-grid context; _host stays null here.
        /// </summary>
        internal DataVisualizerForm(ITypeDescriptorContext context, IServiceProvider serviceProvider, DataVisualizerReturnType dataVisualizerReturnType)
        {
            this._context = context;
            this._serviceProvider = serviceProvider;
            this._expressionEvaluator = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
            var expressionHost = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost;
            // The edited instance may be a report item itself or one of its children; for a child,
            // its Parent becomes the report item the panel works against.
            _reportItem = context.Instance as ReportItem;
            if (_reportItem == null)
            {
                var child = context.Instance as IReportItemChild;
                if (child != null)
                {
                    _reportItem = child.Parent;
                }
            }

            this.InitializeForm(dataVisualizerReturnType);
        }

        /// <summary>
        /// Builds the form from a designer host, which also serves as the service provider;
        /// _context stays null. The report item comes from the current primary selection, and stays
        /// null when there is no selection service.
        /// </summary>
        internal DataVisualizerForm(IDesignerHost host, DataVisualizerReturnType type)
        {
            this._serviceProvider = host;
            this._host = host;
            this._expressionEvaluator = host.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService;
            var selectionService = host.GetService(typeof(ISelectionService)) as ISelectionService;
            if (selectionService != null)
            {
                _reportItem = selectionService.PrimarySelection as ReportItem;
                if (_reportItem == null)
                {
                    var child = selectionService.PrimarySelection as IReportItemChild;
                    if (child != null)
                    {
                        _reportItem = child.Parent;
                    }
                }
            }

            this.InitializeForm(type);
        }
        /// <summary>
        /// Must run after the fields are set, since InitializeComponent creates the panel from
        /// them.
        /// </summary>
        private void InitializeForm(DataVisualizerReturnType dataVisualizerReturnType)
        {
            this.InitializeComponent();
            this.Font = DefaultFontFactory.ApplicationDefaultFont;
            
            // Items are added only here, after the panel exists, so the SelectedValueChanged
            // handler never runs before _dataVisualizerPanel is assigned.
            this.cbVisualizerType.Items.Clear();

            // A color target can only take a color scale. Every other target gets the five
            // remaining kinds, and Color Scale is not offered for them.
            if (dataVisualizerReturnType == DataVisualizerReturnType.Color)
            {
                this.cbVisualizerType.Items.Add(ColorScale);
            }
            else
            {
                this.cbVisualizerType.Items.Add(IconSet);
                this.cbVisualizerType.Items.Add(RangeBar);
                this.cbVisualizerType.Items.Add(DataBar);
                this.cbVisualizerType.Items.Add(Gradient);
                this.cbVisualizerType.Items.Add(Hatch);
            }
            // Index 0 is the first kind offered: Color Scale for a color target, Icon Set
            // otherwise.
            this.cbVisualizerType.SelectedIndex = 0;
            this.KeyPreview = true;
        }

        internal string SelectedItem
        {
            get
            {
                return (string)this.cbVisualizerType.SelectedItem;
            }
            set
            {
                this.cbVisualizerType.SelectedItem = value;
            }
        }

        /// <summary>
        /// Returns the current visualizer's expression, or an empty string if no panel exists.
        /// </summary>
        internal string Expression
        {
            get
            {
                if (this._dataVisualizerPanel != null)
                {
                    return this._dataVisualizerPanel.SelectedVisualizer.GetExpression();
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                // Only a function call is acted on; constants or other expressions leave the
                // dialog unchanged.
                var expression = ExpressionInfo.Parse(value.Trim(' ')) as FunctionExpressionInfo;

                if (expression == null)
                {
                    return;
                }
                InitFormData(expression.MethodName, expression.Arguments);
            }
        }

        /// <summary>
        /// Function names match without regard to case, and the argument count must fit the listed
        /// form or nothing changes. Setting SelectedItem first switches the panel to the right
        /// visualizer, so SetExpression reaches it rather than the old one.
        /// </summary>
        private void InitFormData(string functionName, ExpressionInfo[] args)
        {
            if (functionName.Equals("iconset", StringComparison.InvariantCultureIgnoreCase))
            {
             
                if (args.Length == 6)// textcolor, value, threshold1, threshold2, icon1, icon2
                {
                    this.cbVisualizerType.SelectedItem = IconSet;
                    this._dataVisualizerPanel.SelectedVisualizer.SetExpression(args);
                }
            }
            else if (functionName.Equals("colorscale2", StringComparison.InvariantCultureIgnoreCase))
            {
               
                // colorscale2 and colorscale3 both map to Color Scale; the visualizer tells them
                // apart by argument count (5 or 7).
                if (args.Length == 5)// Value, minvalue, maxvalue, ForeColor="value", BackColor="color"
                {
                    this.cbVisualizerType.SelectedItem = ColorScale;
                    this._dataVisualizerPanel.SelectedVisualizer.SetExpression(args);
                }
            }
            else if (functionName.Equals("colorscale3", StringComparison.InvariantCultureIgnoreCase))
            {
              
                if (args.Length == 7)  // Value, minvalue, mid, maxvalue, ForeColor="value", backcolor="color1", backcolor="color2"
                {
                    this.cbVisualizerType.SelectedItem = ColorScale;
                    this._dataVisualizerPanel.SelectedVisualizer.SetExpression(args);
                }
            }

            else if (functionName.Equals("databar", StringComparison.InvariantCultureIgnoreCase))
            {
               
                // The last arguments are optional, so any count from 5 to 8 is accepted; for
                // example, 6 arguments means value, min, max, color and showbackground.
                if (args.Length >= 5 && args.Length <= 8)  // value, minvalue, maxvalue, color, showbackground="value", percent="value", backcolor="value", color2="value"
                {
                    this.cbVisualizerType.SelectedItem = DataBar;
                    this._dataVisualizerPanel.SelectedVisualizer.SetExpression(args);
                }
            }
            else if (functionName.Equals("rangebar", StringComparison.InvariantCultureIgnoreCase))
            {
               
                if (args.Length == 7 || args.Length == 5) // Value, minvalue, maxvalue, color, percent="value", backcolor="value", color2="value"
                {
                    this.cbVisualizerType.SelectedItem = RangeBar;
                    // rangebar and rangebarprogress share the Range Bar entry, so the function
                    // name is passed on to tell the visualizer which form it is reading.
                    this._dataVisualizerPanel.SelectedVisualizer.SetExpression(args, "rangebar");
                }
            }
            else if (functionName.Equals("rangebarprogress", StringComparison.InvariantCultureIgnoreCase))
            {
              
                // rangebarprogress takes 7 or 9 arguments, unlike rangebar's 5 or 7.
                if (args.Length == 7 || args.Length == 9)
                {
                    this.cbVisualizerType.SelectedItem = RangeBar;
                    this._dataVisualizerPanel.SelectedVisualizer.SetExpression(args, "rangebarprogress");
                }
            }
            else if (functionName.Equals("gradient", StringComparison.InvariantCultureIgnoreCase))
            {
              

                if (args.Length == 3)  // Front, Back, {Direction: "down"|"right"}
                {
                    this.cbVisualizerType.SelectedItem = Gradient;
                    this._dataVisualizerPanel.SelectedVisualizer.SetExpression(args, "gradient");
                }
            }
            else if (functionName.Equals("hatch", StringComparison.InvariantCultureIgnoreCase))
            {
                
                if (args.Length == 3)  // Front, Back, "down" | "cross" | "diag-down" | "diag-up"
                {
                    this.cbVisualizerType.SelectedItem = Hatch;
                    this._dataVisualizerPanel.SelectedVisualizer.SetExpression(args, "hatch");
                }
            }
        }


        /// <summary>
        /// Prefixes "=" and checks whether the result is constant. A quoted literal such as "Red"
        /// comes back without its quotes. Anything else, such as Fields!X.Value, comes back as
        /// "=Fields!X.Value".
        /// </summary>
        private static string ConvertFromExpression(string exprStr)
        {
            var isStr = ExpressionInfo.FromString("=" + exprStr).IsConstant;
            return isStr ? exprStr.Trim('\"') : "=" + exprStr;

        }

        /// <summary>
        /// Opens the expression editor and returns the edited text, or currentExpression unchanged
        /// on Cancel. A null input opens as an empty editor, but on Cancel null is returned.
        /// </summary>
        private string PromptForExpressionInfo(string currentExpression)
        {
            ExpressionForm expressionForm;
            IUIService uiService;
           
            //If the visualizer is in the cell editor, this._serviceprovider is the host wich is passed to type "converter" and ExpressionForm requires _context not null

            if(this._context != null)
            {
                expressionForm = new ExpressionForm(_context, _serviceProvider);
                uiService = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IUIService), _context) as IUIService;
            }
            else
            {
                expressionForm = new ExpressionForm(_host);
                uiService = _host.GetService(typeof(IUIService)) as IUIService;
            }

            

            if ((currentExpression == null))
            {
                expressionForm.Expression = string.Empty;
            }
            else
            {
                expressionForm.Expression = currentExpression;
            }
            // uiService comes from the context or the host, and the dialog is shown through it.
            if ((uiService.ShowDialog(expressionForm) == DialogResult.Cancel))
            {
                return currentExpression;
            }
            else
            {
                return expressionForm.Expression;
            }
        }

        /// <summary>
        /// Swaps the panel's visualizer to the kind named by the selected display string.
        /// </summary>
        private void cbVisualizerType_SelectionChange(object sender, EventArgs e)
        {
            this._dataVisualizerPanel.SetVisualizer(this.cbVisualizerType.SelectedItem.ToString());
        }

        protected override void Dispose(bool disposing)
        {
            if ((disposing == true))
            {
                if ((components != null))
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Tooltips are cleared on the panel before the base close handling runs.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            this._dataVisualizerPanel.ClearTooltips();
            base.OnFormClosed(e);
        }
                
        /// <summary>
        /// Lays out a single-column table: the heading label in row 0, the kind selector in row 1,
        /// the visualizer panel in row 2 and the OK/Cancel buttons in row 3. The OK and Cancel
        /// buttons close the dialog through their DialogResult values. The panel is created here
        /// from _serviceProvider, _expressionEvaluator and _reportItem.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizerForm));
            this.cbVisualizerType = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.ComboBoxEx(_serviceProvider);
            this.tlpDialogButtons = new System.Windows.Forms.TableLayoutPanel();
            this.tlpOuterControls = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.LabelEx(_serviceProvider);
            this.btnCancel = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.ButtonEx(_serviceProvider);
            this.btnOk = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.ButtonEx(_serviceProvider);
            this.tlpOuterControls.SuspendLayout();
            this.tlpDialogButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbVisualizerType
            // 
            this.cbVisualizerType.AutoDropDownWidth = true;
            this.cbVisualizerType.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cbVisualizerType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbVisualizerType.Flat = true;
            resources.ApplyResources(this.cbVisualizerType, "cbVisualizerType");
            this.cbVisualizerType.FormattingEnabled = true;
            this.cbVisualizerType.ImageList = null;
            this.cbVisualizerType.Indentions = 0;
            this.cbVisualizerType.Name = "cbVisualizerType";
            this.cbVisualizerType.UseFirstImage = false;
            this.cbVisualizerType.SelectedValueChanged += new System.EventHandler(this.cbVisualizerType_SelectionChange);
            // 
            // tlpDialogButtons
            // 
            resources.ApplyResources(this.tlpDialogButtons, "tlpDialogButtons");
            this.tlpDialogButtons.Name = "tlpDialogButtons";
            this.tlpDialogButtons.Controls.Add(this.btnOk, 0, 0);
            this.tlpDialogButtons.Controls.Add(this.btnCancel, 1, 0);
            // 
            // tlpOuterControls
            // 
            resources.ApplyResources(this.tlpOuterControls, "tlpOuterControls");
            this.tlpOuterControls.Controls.Add(this.cbVisualizerType, 0, 1);
            this.tlpOuterControls.Controls.Add(this.label1, 0, 0);
            this.tlpOuterControls.Controls.Add(this.tlpDialogButtons, 0, 3);
            this.tlpOuterControls.Name = "tlpOuterControls";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BorderEdges = GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Edges.All;
            this.label1.BorderEdgeStyle = GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.EdgeStyle.None;
            this.label1.Indentions = 0;
            this.label1.Name = "label1";
            this.label1.Text = CommonResources.DataVisualizerFormHeadingLabel;
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.BackColor = System.Drawing.Color.Transparent;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Indentions = 0;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = CommonResources.DataVisualizerFormCancelButtonText;
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.BackColor = System.Drawing.Color.Transparent;
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Indentions = 0;
            this.btnOk.Name = "btnOk";
            this.btnOk.Text = CommonResources.DataVisualizerFormOKButtonText;
            this.btnOk.UseVisualStyleBackColor = true;
            this._dataVisualizerPanel = new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers.DataVisualizerPanel(_serviceProvider, _expressionEvaluator, _reportItem);
            this.tlpOuterControls.Controls.Add(this._dataVisualizerPanel, 0, 2);
            // 
            // DataVisualizerForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tlpOuterControls);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "DataVisualizerForm";
            this.ShowInTaskbar = false;
            this.tlpOuterControls.ResumeLayout(false);
            this.tlpOuterControls.PerformLayout();
            this.tlpDialogButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #region KeyDown_Event_Handling

        /// <summary>
        /// Escape closes the form even when a child control has focus; when the form is shown
        /// modally, closing it this way reports DialogResult.Cancel.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                this.Close();
            }
            return base.ProcessDialogKey(keyData);
        }
        #endregion
    }
}
