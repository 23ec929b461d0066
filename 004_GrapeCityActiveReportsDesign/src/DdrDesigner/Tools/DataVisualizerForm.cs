/*
 * A dialog that lets the user pick a data visualizer kind and edit it as a function expression.
 * Both constructors resolve the service provider, the expression evaluator and the target report
 * item, falling back to an IReportItemChild's parent, before InitializeForm builds the controls
 * that use them. Picking a kind in the combo box swaps the panel's visualizer and resets it to
 * defaults. The Expression setter parses text, selects the matching kind from the function name
 * and argument count, then loads the arguments into it. The getter asks the current visualizer to
 * rebuild the expression.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win;
using expr = GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed partial class DataVisualizerForm : Form
	{
		internal DataVisualizerForm(ITypeDescriptorContext context,
			IServiceProvider serviceProvider,
			DataVisualizerReturnType formType)
		{
			_serviceProvider = serviceProvider;
			_expressionEvaluator = DesignerHelper.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
			_ = DesignerHelper.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost;
			_reportItem = context.Instance as ReportItem;

			if (_reportItem == null)
			{
				// When the edited object is a child of a report item, the parent item is used as
				// the visualizer context.
				_reportItem = context.Instance is Designers.IReportItemChild child ? child.Parent : _reportItem;
			}

			InitializeForm(formType);
		}

		internal DataVisualizerForm(IDesignerHost designHost, DataVisualizerReturnType formType)
		{
			_serviceProvider = designHost;
			_expressionEvaluator = designHost.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService;
			ISelectionService selectionService = designHost.GetService(typeof(ISelectionService)) as ISelectionService;
			if (selectionService != null)
			{
				_reportItem = selectionService.PrimarySelection as ReportItem;
				if (_reportItem == null)
				{
					_reportItem = selectionService.PrimarySelection is Designers.IReportItemChild child ? child.Parent : _reportItem;
				}
			}

			InitializeForm(formType);
		}

		private void InitializeForm(DataVisualizerReturnType formType)
		{
			InitializeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;
			cbVisualizerType.Items.Clear();
			// Color-string mode offers only ColorScale. Every other mode offers the five non-color
			// visualizers.
			if (formType == DataVisualizerReturnType.ForColorString)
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

			// This fires SelectionChange, which needs _dataVisualizerPanel, so InitializeComponent
			// must run first.
			cbVisualizerType.SelectedIndex = 0;
			KeyPreview = true;
		}

		internal string SelectedItem
		{
			get { return (string)cbVisualizerType.SelectedItem; }
			set { cbVisualizerType.SelectedItem = value; }
		}

		internal string Expression
		{
			// Returns an empty string when the panel was never created.
			get { return _dataVisualizerPanel != null ? _dataVisualizerPanel.SelectedVisualizer.GetExpression() : string.Empty; }
			set
			{
				// Only spaces are trimmed. A result that is not a function call, such as a plain
				// value, resets the current visualizer to its defaults instead.
				var info = expr.ExpressionInfo.Parse(value.Trim(' ')) as expr.FunctionExpressionInfo;

				if (info == null)
				{
					_dataVisualizerPanel.SelectedVisualizer.SetDefaultValue();
					return;
				}

				this.InitFormData(info.MethodName, info.Arguments);
			}
		}

		private void InitFormData(string method, expr.ExpressionInfo[] args)
		{
			if (method.Equals("iconset", StringComparison.InvariantCultureIgnoreCase))
			{
				if (args.Length == 6)
				{
					// Setting SelectedItem first lets the selection handler load defaults, and
					// SetExpression then overwrites them with the parsed arguments.
					cbVisualizerType.SelectedItem = IconSet;
					_dataVisualizerPanel.SelectedVisualizer.SetExpression(args, null);
				}
			}
			else if (method.Equals("colorscale2", StringComparison.InvariantCultureIgnoreCase))
			{
				// colorscale2 (5 arguments) and colorscale3 (7 arguments) both open the ColorScale
				// visualizer. Calls with any other name or argument count change nothing.
				if (args.Length == 5)
				{
					cbVisualizerType.SelectedItem = ColorScale;
					_dataVisualizerPanel.SelectedVisualizer.SetExpression(args, null);
				}
			}
			else if (method.Equals("colorscale3", StringComparison.InvariantCultureIgnoreCase))
			{
				if (args.Length == 7)
				{
					cbVisualizerType.SelectedItem = ColorScale;
					_dataVisualizerPanel.SelectedVisualizer.SetExpression(args, null);
				}
			}
			else if (method.Equals("databar", StringComparison.InvariantCultureIgnoreCase))
			{
				if (args.Length >= 5 && args.Length <= 8)
				{
					cbVisualizerType.SelectedItem = DataBar;
					_dataVisualizerPanel.SelectedVisualizer.SetExpression(args, null);
				}
			}
			else if (method.Equals("rangebar", StringComparison.InvariantCultureIgnoreCase))
			{
				if (args.Length == 7 || args.Length == 5)
				{
					cbVisualizerType.SelectedItem = RangeBar;
					// RangeBar covers two functions, so the function name is passed along to tell
					// rangebar (5 or 7 arguments) from rangebarprogress (7 or 9).
					_dataVisualizerPanel.SelectedVisualizer.SetExpression(args, "rangebar");
				}
			}
			else if (method.Equals("rangebarprogress", StringComparison.InvariantCultureIgnoreCase))
			{
				if (args.Length == 7 || args.Length == 9)
				{
					cbVisualizerType.SelectedItem = RangeBar;
					_dataVisualizerPanel.SelectedVisualizer.SetExpression(args, "rangebarprogress");
				}
			}
			else if (method.Equals("gradient", StringComparison.InvariantCultureIgnoreCase))
			{
				if (args.Length == 3)
				{
					cbVisualizerType.SelectedItem = Gradient;
					_dataVisualizerPanel.SelectedVisualizer.SetExpression(args, "gradient");
				}
			}
			else if (method.Equals("hatch", StringComparison.InvariantCultureIgnoreCase))
			{
				if (args.Length == 3)
				{
					cbVisualizerType.SelectedItem = Hatch;
					_dataVisualizerPanel.SelectedVisualizer.SetExpression(args, "hatch");
				}
			}
		}

		private void cbVisualizerType_SelectionChange(object sender, EventArgs e)
		{
			// Replaces the panel's visualizer with the one named by the chosen entry, then resets
			// it to defaults when one exists.
			_dataVisualizerPanel.SetVisualizer(cbVisualizerType.SelectedItem.ToString());
			if (_dataVisualizerPanel.SelectedVisualizer != null)
			{
				_dataVisualizerPanel.SelectedVisualizer.SetDefaultValue();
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

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Tooltips are cleared on the panel before the base close handling runs.
			_dataVisualizerPanel.ClearTooltips();
			base.OnFormClosed(e);
		}

		/// <summary>
		/// Lays out the label in row 0, the combo box in row 1, the visualizer panel in row 2 and
		/// OK/Cancel in row 3. The buttons close the dialog through DialogResult. The panel is
		/// built from the fields the constructors set.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataVisualizerForm));
			cbVisualizerType = new ComboBoxEx(_serviceProvider, null);
			tlpDialogButtons = new TableLayoutPanel();
			tlpOuterControls = new TableLayoutPanel();
			label1 = new LabelEx(_serviceProvider, null);
			btnCancel = new ButtonEx(_serviceProvider, null);
			btnOk = new ButtonEx(_serviceProvider, null);
			tlpOuterControls.SuspendLayout();
			tlpDialogButtons.SuspendLayout();
			SuspendLayout();
			// 
			// cbVisualizerType
			// 
			cbVisualizerType.AutoDropDownWidth = true;
			cbVisualizerType.DrawMode = DrawMode.OwnerDrawVariable;
			cbVisualizerType.DropDownStyle = ComboBoxStyle.DropDownList;
			cbVisualizerType.Flat = true;
			resources.ApplyResources(cbVisualizerType, "cbVisualizerType");
			cbVisualizerType.FormattingEnabled = true;
			cbVisualizerType.ImageList = null;
			cbVisualizerType.Indentions = 0;
			cbVisualizerType.Name = "cbVisualizerType";
			cbVisualizerType.UseFirstImage = false;
			cbVisualizerType.SelectedValueChanged += cbVisualizerType_SelectionChange;
			// 
			// tlpDialogButtons
			// 
			resources.ApplyResources(tlpDialogButtons, "tlpDialogButtons");
			tlpDialogButtons.Name = "tlpDialogButtons";
			tlpDialogButtons.Controls.Add(btnOk, 0, 0);
			tlpDialogButtons.Controls.Add(btnCancel, 1, 0);
			// 
			// tlpOuterControls
			// 
			resources.ApplyResources(tlpOuterControls, "tlpOuterControls");
			tlpOuterControls.Controls.Add(cbVisualizerType, 0, 1);
			tlpOuterControls.Controls.Add(label1, 0, 0);
			tlpOuterControls.Controls.Add(tlpDialogButtons, 0, 3);
			tlpOuterControls.Name = "tlpOuterControls";
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.BorderEdges = ReportViewerWinForms.UI.Edges.All;
			label1.BorderEdgeStyle = ReportViewerWinForms.UI.EdgeStyle.None;
			label1.Indentions = 0;
			label1.Name = "label1";
			label1.Text = CommonResources.DataVisualizerFormHeadingLabel;
			// 
			// btnCancel
			// 
			resources.ApplyResources(btnCancel, "btnCancel");
			btnCancel.BackColor = Color.Transparent;
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Indentions = 0;
			btnCancel.Name = "btnCancel";
			btnCancel.Text = CommonResources.DataVisualizerFormCancelButtonText;
			btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnOk
			// 
			resources.ApplyResources(btnOk, "btnOk");
			btnOk.BackColor = Color.Transparent;
			btnOk.DialogResult = DialogResult.OK;
			btnOk.Indentions = 0;
			btnOk.Name = "btnOk";
			btnOk.Text = CommonResources.DataVisualizerFormOKButtonText;
			btnOk.UseVisualStyleBackColor = true;
			// 
			// _dataVisualizerPanel
			// 
			_dataVisualizerPanel = new DataVisualizerPanel(_serviceProvider, _expressionEvaluator, _reportItem);
			tlpOuterControls.Controls.Add(_dataVisualizerPanel, 0, 2);
			// 
			// DataVisualizerForm
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			Controls.Add(tlpOuterControls);
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			Name = "DataVisualizerForm";
			ShowInTaskbar = false;
			tlpOuterControls.ResumeLayout(false);
			tlpOuterControls.PerformLayout();
			tlpDialogButtons.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Escape)
			{
				// Escape closes the form and is still passed on to the base handling.
				Close();
			}

			return base.ProcessDialogKey(keyData);
		}
	}
}
