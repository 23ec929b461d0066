/*
 * Shows a modal dialog that hosts an expression editor control above a right-aligned OK/Cancel
 * button row. Each constructor sets the service provider, builds the controls and then initializes
 * the editor from a different source: a type descriptor context, a designer host with optional
 * constants, or a data set. When the dialog closes with OK and an expression evaluator service is
 * available, the expression is checked by converting it with the edited property's type converter.
 * A failed conversion keeps the dialog open and shows the error.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Linq;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Win.Internal;
using DesignResources = GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Allows to edit expressions for visual components.
	/// </summary>
	internal partial class ExpressionForm : Form
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the class with using specified context and service provider.
		/// </summary>
		public ExpressionForm(ITypeDescriptorContext context, IServiceProvider serviceProvider)
		{
			this.context = context;
			// The service provider must be set before InitializeComponent, because the buttons,
			// the editor and the DPI-scaled sizes all read it.
			this.serviceProvider = serviceProvider;
			// InitializeComponent creates the editor, so it must run before the editor is
			// initialized.
			InitializeComponent();
			expressionEditor.Initialize(context);
			KeyPreview = true;
		}

		/// <summary>
		/// Initializes a new instance of the class with using specified designer host.
		/// </summary>
		public ExpressionForm(IDesignerHost designerHost)
		{
			this.serviceProvider = designerHost;
			InitializeComponent();
			this.Font = DefaultFontFactory.ApplicationDefaultFont;
			expressionEditor.Initialize(designerHost);
			KeyPreview = true;
		}

		/// <summary>
		/// Initializes a new instance of the class with using specified designer host.
		/// </summary>
		public ExpressionForm(IDesignerHost designerHost, ICollection constants)
		{
			this.serviceProvider = designerHost;
			InitializeComponent();
			this.Font = DefaultFontFactory.ApplicationDefaultFont;
			expressionEditor.Initialize(designerHost, constants);
			KeyPreview = true;
		}

		/// <summary>
		/// Initializes a new instance of the class with using specified context.
		/// </summary>
		public ExpressionForm(IDesignerHost designerHost, ITypeDescriptorContext context)
		{
			this.context = context;
			this.serviceProvider = designerHost;
			InitializeComponent();
			this.Font = DefaultFontFactory.ApplicationDefaultFont;
			PropertyDescriptor propertyDescriptor = context.PropertyDescriptor;
			// With no property descriptor, this constructor never calls the editor's Initialize.
			if (propertyDescriptor != null)
			{
				ExpressionNodeFilterAttribute expressionNodeFilterAttribute = TypeDescriptorSupport.FindAttribute<ExpressionNodeFilterAttribute>(propertyDescriptor);
				// The context's standard values become editor constants, and an
				// ExpressionNodeFilterAttribute on the property, if present, limits which nodes
				// the editor shows.
				expressionEditor.Initialize(designerHost, GetConstants(context), expressionNodeFilterAttribute != null ? expressionNodeFilterAttribute.Nodes : null);
			}

			if (context.Instance is DesignParameterValue || context.Instance is DesignReportParameter)
			{
				expressionEditor.RemoveNode("MapPoint");
			}

			KeyPreview = true;
		}

		/// <summary>
		/// Initializes a new object as preview.
		/// </summary>
		internal ExpressionForm()
		{
			serviceProvider = new DesignServiceProvider();
			InitializeComponent();
			this.Font = DefaultFontFactory.ApplicationDefaultFont;
			expressionEditor.Initialize();
			KeyPreview = true;
		}

		internal ExpressionForm(IDataSet dataSet)
		{
			serviceProvider = new DesignServiceProvider();
			InitializeComponent();
			this.Font = DefaultFontFactory.ApplicationDefaultFont;
			expressionEditor.Initialize(dataSet);
			KeyPreview = true;
		}

		private ControlRendering ControlRendering
		{
			// The rendering helper is created on first use and cached, so all the size scaling in
			// InitializeComponent shares one instance.
			get { return _controlRendering ?? (_controlRendering = (new ControlRendering(serviceProvider))); }
		}

		#endregion
		protected override void OnClosing(CancelEventArgs e)
		{
			if (context != null)
			{
				// Validation runs only when the context yields an expression evaluator service;
				// otherwise any text closes the dialog.
				if (DesignerHelper.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) is IExpressionEvaluatorService)
				{
					try
					{
						context.PropertyDescriptor.Converter?.ConvertFromString(context, Expression);
					}
					catch (Exception exp)
					{
						// Only an OK close is blocked by a conversion error, so Cancel and Escape
						// still close with invalid text.
						if (DialogResult == DialogResult.OK)
						{
							e.Cancel = true;
							MessageBox.Show(this, exp.Message, DesignResources.CommonResources.ErrorString, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
			}
			base.OnClosing(e);
		}

		#region Dispose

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

		#endregion

		#region Windows Form Designer generated code

        private void InitializeComponent()
		{
			this.SuspendLayout();

			System.Drawing.Size buttonSize = new Size(ControlRendering.ScaleToCurrentDpiX(80), ControlRendering.ScaleToCurrentDpiY(24));

			this.btnCancel = new ButtonEx(serviceProvider) { Text = DesignResources.CommonResources.ExpressionEditorFormCancelButtonText, Width = buttonSize.Width, Height = buttonSize.Height, DialogResult = DialogResult.Cancel, TabIndex = 1 };
			this.btnOk = new ButtonEx(serviceProvider) { Text = DesignResources.CommonResources.ExpressionEditorFormOKButtonText, Width = buttonSize.Width, Height = buttonSize.Height, DialogResult = DialogResult.OK, TabIndex = 0 };

			this.pnlBottomButtons = new FlowLayoutPanel()
				{
					AutoSize = true,
					Dock = DockStyle.Bottom,
					FlowDirection = FlowDirection.RightToLeft,
					Padding = new Padding(8),
					AccessibleName = "buttonsPanel"
				};
			this.pnlBottomButtons.Controls.Add(this.btnCancel);
			this.pnlBottomButtons.Controls.Add(this.btnOk);
			
			this.expressionEditor = new ExpressionEditor(serviceProvider);
			this.expressionEditor.Dock = DockStyle.Fill;
			this.expressionEditor.Expression = "";
			this.expressionEditor.Name = "expressionEditor";
			this.expressionEditor.TabIndex = 0;
			this.ClientSize = new System.Drawing.Size(ControlRendering.ScaleToCurrentDpiX(609), ControlRendering.ScaleToCurrentDpiY(405));
			this.Controls.Add(this.expressionEditor);
			this.Controls.Add(this.pnlBottomButtons);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "ExpressionForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = DesignResources.CommonResources.ExpressionEditorFormTitle;
			this.ShowInTaskbar = false;
			this.pnlBottomButtons.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Gets or sets expression string.
		/// </summary>
		public string Expression
		{
			get
			{
				// The text lives only in the editor; this property just forwards to it.
				return expressionEditor.Expression;
			}
			set
			{
				expressionEditor.Expression = value;
			}
		}


		/// <summary>
		/// Processes a dialog box key.
		/// </summary>
		[System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.LinkDemand, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (Keys.Escape == keyData)
			{
				// Escape closes the form without setting an OK result, so the OnClosing check does
				// not cancel the close.
				Close();
			}
			return base.ProcessDialogKey(keyData);
		}

        private ICollection GetConstants(ITypeDescriptorContext context)
        {
            ICollection constants = null;
            var descriptor = context.PropertyDescriptor;
            // Constants are gathered only when the property's converter offers standard values.
            if (descriptor != null && descriptor.Converter.GetStandardValuesSupported(context))
            {
                var ee = descriptor.Attributes[typeof(ExpressionEditorAttribute)] as ExpressionEditorAttribute;
                // A missing ExpressionEditorAttribute counts as permission; the values are skipped
                // only when the attribute sets FillConstants to false.
                if (ee == null || ee.FillConstants)
                    constants = descriptor.Converter.GetStandardValues(context);
                if (constants != null)
                {
                    // Each standard value is replaced by its converter string form, and ToArray
                    // fixes the list into an array, so the editor receives text rather than typed
                    // values.
                    constants = constants.Cast<object>().Select(c => descriptor.Converter.ConvertToString(context, c)).ToArray();
                }
            }
            return constants;
        }
	}
}
