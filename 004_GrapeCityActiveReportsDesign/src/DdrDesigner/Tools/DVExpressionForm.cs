/*
 * A dialog that hosts an expression editor for a designer property and checks the edited text when
 * it is closed with OK. The constructor connects the editor to the designer host and the
 * property's descriptor context. OnClosing passes the text through the property's type converter,
 * and a conversion error keeps the dialog open. Expression reads and writes the editor's text
 * directly.
 */
using System;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	public partial class DVExpressionForm : Form
	{
		internal DVExpressionForm(IDesignerHost serviceProvider, ITypeDescriptorContext context)
		{
			this.context = context;
			this.serviceProvider = serviceProvider;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// For better-looking WinForms shell on high-resolution monitors.
			this.Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;

		    	// This has to follow InitializeComponent, because that method creates
		    	// expressionEditor.
		    	this.expressionEditor.InitializeDvChartEditor(context, serviceProvider);

			this.KeyPreview = true;
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			if(this.context != null)
			{
				// Validation runs only when the context can supply an expression evaluator
				// service; otherwise the form closes without any check.
				if(DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) is IExpressionEvaluatorService)
				{
					// check for errors.
					try
					{
						if(context.PropertyDescriptor.Converter != null)
						{
							// The converted value is discarded; the call only needs to throw if
							// the expression is invalid.
							this.context.PropertyDescriptor.Converter.ConvertFromString(context, this.Expression);
						}
					}
					catch(Exception ex)
					{
						// A conversion error blocks closing only for an OK result; any other
						// result closes the form and the error is ignored.
						if(this.DialogResult == DialogResult.OK)
						{
							e.Cancel = true;
							MessageBox.Show(this, ex.Message, CommonResources.ErrorString, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
			}
			base.OnClosing (e);
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.expressionEditor = new ExpressionEditor(this.serviceProvider);
			this.pnlBottomButtons = new PanelEx();
			this.btnCancel = new ButtonEx(this.serviceProvider, null);
			this.btnOk = new ButtonEx(this.serviceProvider, null);
			this.pnlBottomButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// expressionEditor
			// 
			this.expressionEditor.Dock = DockStyle.Fill;
			this.expressionEditor.Expression = "";
			this.expressionEditor.Location = new System.Drawing.Point(0, 0);
			this.expressionEditor.Name = "expressionEditor";
			this.expressionEditor.Size = new System.Drawing.Size(608, 405);
			this.expressionEditor.TabIndex = 0;
			// 
			// pnlBottomButtons
			// 
			this.pnlBottomButtons.Controls.Add(this.btnCancel);
			this.pnlBottomButtons.Controls.Add(this.btnOk);
			this.pnlBottomButtons.Dock = DockStyle.Bottom;
			this.pnlBottomButtons.Location = new System.Drawing.Point(0, 405);
			this.pnlBottomButtons.Name = "pnlBottomButtons";
			this.pnlBottomButtons.Size = new System.Drawing.Size(608, 40);
			this.pnlBottomButtons.TabIndex = 1;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(520, 10);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = CommonResources.ExpressionEditorFormCancelButtonText;
			// 
			// btnOk
			// 
			this.btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(440, 10);
			this.btnOk.Name = "btnOk";
			this.btnOk.TabIndex = 0;
			this.btnOk.Text = CommonResources.ExpressionEditorFormOKButtonText;
			// 
			// ExpressionForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(609, 405);
			this.Controls.Add(this.expressionEditor);
			this.Controls.Add(this.pnlBottomButtons);
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.Name = "ExpressionForm";
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = CommonResources.ExpressionEditorFormTitle;
			this.ShowInTaskbar = false;
			this.pnlBottomButtons.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		public string Expression
		{
			get
			{
				return this.expressionEditor.Expression;
			}
			set
			{
				this.expressionEditor.Expression = value;
			}
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Escape)
			{
				// Escape closes the form, so OnClosing still runs before base key handling
				// continues.
				this.Close();
			}
			return base.ProcessDialogKey(keyData);
		}
	}
}
