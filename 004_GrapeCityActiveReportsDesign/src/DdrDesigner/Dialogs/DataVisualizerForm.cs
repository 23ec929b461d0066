/*
 * Dialog for choosing a data visualizer kind and editing its settings; the result is read back as
 * an expression string. Both constructors resolve the expression evaluator and the report item
 * being edited, falling back to the parent of an IReportItemChild. They must do this before
 * InitializeForm, because InitializeComponent passes these fields to the DataVisualizerPanel it
 * creates. Every change in the type combo box switches the panel to the matching visualizer and
 * resets it to defaults. Setting Expression parses an existing call, selects the matching kind and
 * loads the arguments into that visualizer.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs
{
	internal sealed class DataVisualizerForm: System.Windows.Forms.Form
	{

    #region private variable

    /// <summary>
    /// Comes from the context or the host, and is null when neither supplies the service.
    /// </summary>
    private readonly Core.Rendering.IExpressionEvaluatorService _expressionEvaluator;
    private readonly IServiceProvider _serviceProvider;
    /// <summary>
    /// Null when neither the context instance nor the primary selection is a report item or a child
    /// of one.
    /// </summary>
    private readonly GrapeCity.ActiveReports.PageReportModel.ReportItem _reportItem;
		/// <summary>
		/// These captions are both the combo box items and the keys passed to
		/// DataVisualizerPanel.SetVisualizer, so changing one changes which visualizer gets chosen.
		/// </summary>
		private const string ColorScale = "Color Scale";
		private const string IconSet = "Icon Set";
		private const string RangeBar = "Range Bar";
		private const string DataBar = "Data Bar";
		private const string Gradient = "Gradient";
		private const string Hatch = "Hatch";
		#endregion

		internal DataVisualizerForm(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, DataVisualizerReturnType returnTypes)
		{

			_serviceProvider = provider;
			_expressionEvaluator = DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService), context) as GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService;
			_ = DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost;
			// context.Instance is read directly, so context must not be null; any other instance
			// type leaves _reportItem null.
			_reportItem = context.Instance as  GrapeCity.ActiveReports.PageReportModel.ReportItem;
			if (_reportItem == null && context.Instance is IReportItemChild) 
				_reportItem =  ((IReportItemChild)context.Instance).Parent;	
			InitializeForm(returnTypes);
		}
		internal DataVisualizerForm(IDesignerHost host, DataVisualizerReturnType returnTypes)
		{
			_serviceProvider = host;
			_expressionEvaluator = host.GetService(typeof(Core.Rendering.IExpressionEvaluatorService)) as Core.Rendering.IExpressionEvaluatorService;
			// Without a selection service, _reportItem stays null and the panel is built without a
			// report item.
			ISelectionService srv = (ISelectionService)host.GetService(typeof(ISelectionService));
			if (srv != null)
			{
        _reportItem = srv.PrimarySelection as GrapeCity.ActiveReports.PageReportModel.ReportItem;
				if (_reportItem == null && srv.PrimarySelection is IReportItemChild) 
          _reportItem =  ((IReportItemChild) srv.PrimarySelection).Parent;	
						
			}

			InitializeForm(returnTypes);
		}
		private void InitializeForm(DataVisualizerReturnType returnTypes)
		{
			InitializeComponent();
      Font = DefaultFontFactory.ApplicationDefaultFont;

			cbVisualizerType.Items.Clear();
			// A NotNumeric return type offers only Color Scale; any other value offers the
			// remaining five kinds.
			if (returnTypes == DataVisualizerReturnType.NotNumeric)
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
			// Selecting the first item raises the change handler, so the panel shows that
			// visualizer with default values as soon as the form opens.
			cbVisualizerType.SelectedIndex = 0;
			KeyPreview = true;
		}

		/// <summary>
		/// Selecting a different kind through this setter replaces the panel's visualizer and
		/// resets it, just as a user selection does.
		/// </summary>
		internal String SelectedItem
		{
			get
			{
				return (String)this.cbVisualizerType.SelectedItem;
			}
			set
			{
				this.cbVisualizerType.SelectedItem = value;
			}
		}

		internal String Expression
		{
			get
			{
				if (_dataVisualizerPanel != null)
					return _dataVisualizerPanel.SelectedVisualizer.GetExpression();
				return string.Empty;
			}
			set
			{
				// Surrounding spaces are trimmed before parsing. Text that does not parse to a
				// function call resets the current visualizer to its defaults and loads nothing.
				var fun = ExpressionInfo.FromString(value.Trim(' ')) as FunctionExpressionInfo;
				if (fun == null)
				{
					_dataVisualizerPanel.SelectedVisualizer.SetDefaultValue();
					return;
				}
				this.InitFormData(fun.MethodName, fun.Arguments);
			}
		}

      
		/// <summary>
		/// Maps a parsed function name, compared case-insensitively, and its argument count to a
		/// visualizer kind. Names or counts outside these cases leave the form as it was. The combo
		/// item is selected first so that SelectedVisualizer is the matching visualizer before
		/// SetExpression fills it. For example, DataBar with 6 arguments passes the 5 to 8 check
		/// and loads into the Data Bar visualizer, while DataBar with 4 arguments is ignored.
		/// </summary>
		private void InitFormData(String method, ExpressionInfo[] arguments)
		{
			if (method.Equals("iconset", StringComparison.InvariantCultureIgnoreCase))
			{
				if (arguments.Length == 6)
				{
					cbVisualizerType.SelectedItem = IconSet;
					this._dataVisualizerPanel.SelectedVisualizer.SetExpression(arguments);
				}
			}
			else if (method.Equals("colorscale2", StringComparison.InvariantCultureIgnoreCase))
			{
				// ColorScale2 and ColorScale3 both go to Color Scale; the visualizer receives 5 or
				// 7 arguments respectively.
				if (arguments.Length == 5)
				{
					cbVisualizerType.SelectedItem = ColorScale;
					this._dataVisualizerPanel.SelectedVisualizer.SetExpression(arguments);
				}
			}
			else if (method.Equals("colorscale3", StringComparison.InvariantCultureIgnoreCase))
			{
				if (arguments.Length == 7)
				{
					cbVisualizerType.SelectedItem = ColorScale;
					this._dataVisualizerPanel.SelectedVisualizer.SetExpression(arguments);
				}
			}
			else if (method.Equals("databar", StringComparison.InvariantCultureIgnoreCase))
			{
				if (arguments.Length >= 5 && arguments.Length <= 8)
				{
					cbVisualizerType.SelectedItem = DataBar;
					this._dataVisualizerPanel.SelectedVisualizer.SetExpression(arguments);
				}
			}
			else if(method.Equals("rangebar",StringComparison.InvariantCultureIgnoreCase))
			{
				if (arguments.Length == 7 || arguments.Length == 5)
				{
					cbVisualizerType.SelectedItem = RangeBar;
					// RangeBar and RangeBarProgress share one visualizer, so the method name is
					// passed along so that it can tell the two forms apart.
					this._dataVisualizerPanel.SelectedVisualizer.SetExpression(arguments,"rangebar");
				}
			}
			else if (method.Equals("rangebarprogress", StringComparison.InvariantCultureIgnoreCase))
			{
				if (arguments.Length == 7 || arguments.Length == 9)
				{
					
					cbVisualizerType.SelectedItem = RangeBar;
					this._dataVisualizerPanel.SelectedVisualizer.SetExpression(arguments,"rangebarprogress");
				}

			}
			else if (method.Equals("gradient", StringComparison.InvariantCultureIgnoreCase))
			{
				if (arguments.Length == 3)
				{
					cbVisualizerType.SelectedItem = Gradient;
					this._dataVisualizerPanel.SelectedVisualizer.SetExpression(arguments,"gradient");
				}
			}
			else if (method.Equals("hatch", StringComparison.InvariantCultureIgnoreCase))
			{
				if (arguments.Length == 3)
				{
					cbVisualizerType.SelectedItem = Hatch;
					this._dataVisualizerPanel.SelectedVisualizer.SetExpression(arguments,"hatch");
				}
			}
		
			
		}

    /// <summary>
    /// Switching kinds discards whatever was edited in the previous visualizer, because the new one
    /// is reset to its defaults.
    /// </summary>
    private void cbVisualizerType_SelectionChange(object sender, EventArgs e)
    {
      _dataVisualizerPanel.SetVisualizer(cbVisualizerType.SelectedItem.ToString());
			if (_dataVisualizerPanel.SelectedVisualizer != null)
			{
				_dataVisualizerPanel.SelectedVisualizer.SetDefaultValue();
			}  
		}
		#region --------------- Windows 窗体设计器生成的代码 ----------------

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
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
    protected override void OnFormClosed(FormClosedEventArgs e)
    {
      // Tooltips owned by the panel are cleared before the base close handling runs.
      _dataVisualizerPanel.ClearTooltips();
      base.OnFormClosed(e);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Part of designer generated code", "SA1214",
      Justification = "Refactoring this is not a priority at this time.")]
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataVisualizerForm));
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
      this.cbVisualizerType.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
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
			// 
			// _dataVisualizerPanel
			// 
			_dataVisualizerPanel = new DataVisualizerPanel(_serviceProvider,_expressionEvaluator, _reportItem);
			this.tlpOuterControls.Controls.Add(_dataVisualizerPanel, 0, 2);

			// 
			// DataVisualizerForm
			// 
			resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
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
		#endregion
		#endregion
	
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Escape closes the form directly, and a modal form closed this way reports
			// DialogResult.Cancel.
			if (keyData == Keys.Escape)
				Close();
			return base.ProcessDialogKey(keyData);
		}
		#region Fields
		private IContainer components;
		private GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.ComboBoxEx cbVisualizerType;
		private System.Windows.Forms.TableLayoutPanel tlpDialogButtons;
		private System.Windows.Forms.TableLayoutPanel tlpOuterControls;
		private GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.LabelEx label1;
		private GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.ButtonEx btnCancel;
		private GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.ButtonEx btnOk;
		private DataVisualizerPanel _dataVisualizerPanel;
		#endregion


	}
}
