/*
 * Modal dialog that hosts an ExpressionEditorControl and hands its text back through Expression.
 * Each constructor sets serviceProvider before InitializeComponent, because the lazily created
 * ControlRendering uses it to scale the button and client sizes to the current DPI. The
 * constructors differ in how they initialize the editor: from a type descriptor context, from a
 * designer host with optional constants and a node filter, or from a new DesignerHost2 with or
 * without a data set. When a context was supplied, OnClosing checks the expression with the
 * property's type converter and keeps the dialog open on an error if OK was chosen.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Resources;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs
{
    /// <summary>
    /// ExpressionForm class.
    /// </summary>
    internal class ExpressionForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// The context is kept for the conversion check in OnClosing.
        /// </summary>
        public ExpressionForm(ITypeDescriptorContext context, IServiceProvider provider)
		{
            this.context = context;
            serviceProvider = provider;
            InitializeComponent();
			expressionEditor.Initialize(context);
			KeyPreview = true;
		}

        public ExpressionForm(IDesignerHost host)
        {
            context = null;
            serviceProvider = host;
            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;

            expressionEditor.Initialize(host, null, null);
            KeyPreview = true;
        }

        /// <summary>
        /// Extra constants will be added by calling this method.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="constants"></param>
        public ExpressionForm(IDesignerHost host, ICollection constants)
        {
            context = null;
            serviceProvider = host;
            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;

            // The constants are passed to the editor as extra entries, with no node filter.
            expressionEditor.Initialize(host, constants, null);
            KeyPreview = true;
        }

      public ExpressionForm(IDesignerHost host, ITypeDescriptorContext context)
      {
        this.context = context;
        serviceProvider = host;
        InitializeComponent();
        Font = DefaultFontFactory.ApplicationDefaultFont;

        // Constants come from GetConstants, and the node filter from an
        // ExpressionNodeFilterAttribute on the property, if any. The editor is initialized only
        // when the context has a property descriptor. Context must not be null, since its members
        // are read directly.
        var attachedPropertyDescriptor = context.PropertyDescriptor;
        if (attachedPropertyDescriptor != null)
        {
          var attr = PropertyDescriptorExtensions.FindAttribute<Designers.ExpressionNodeFilterAttribute>(attachedPropertyDescriptor);
          expressionEditor.Initialize(host, GetConstants(context), attr?.Nodes);
        }
        // Editing a parameter value or a report parameter removes the MapPoint node from the
        // editor.
        if (context.Instance is Designers.DesignParameterValue ||
            context.Instance is Designers.DesignReportParameter)
        {
          expressionEditor.RemoveNode("MapPoint"); //this node not supported on field; 
        }
        KeyPreview = true;
      }

        #region Constructor
        /// <summary>
        /// ExpressionForm constructor.
        /// </summary>
        internal ExpressionForm()
        {
            // With no host supplied, a new DesignerHost2 acts as the service provider for the
            // controls and for DPI scaling.
            serviceProvider = new DesignerHost2();
            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;

            expressionEditor.Initialize();
            KeyPreview = true;
        }

        /// <summary>
        /// ExpressionForm constructor.
        /// </summary>
        /// <param name="dataSet"></param>
        internal ExpressionForm(GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet)
        {
            serviceProvider = new DesignerHost2();
            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;

            expressionEditor.Initialize(dataSet);
            KeyPreview = true;
        }
        #endregion

        private ControlRendering ControlRendering
        {
            get
            {
                // This is first used inside InitializeComponent, so serviceProvider must already
                // be set by then.
                return _controlRendering ??= new ControlRendering(serviceProvider);
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The check runs only when there is a context and an evaluator service is available.
            // The expression is passed to the property's converter. If conversion throws and the
            // user chose OK, closing is cancelled and the message is shown. With any other result
            // the error is ignored and the form closes. When the property has no converter,
            // nothing is checked.
            if (context != null)
            {
                IExpressionEvaluatorService service = DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
                if (service != null)
                {
                    try
                    {
                        context.PropertyDescriptor.Converter?.ConvertFromString(context, this.Expression);
                    }
                    catch (Exception ex)
                    {
                        if (this.DialogResult == DialogResult.OK)
                        {
                            e.Cancel = true;
                            MessageBox.Show(this, ex.Message, CommonResources.ErrorString, MessageBoxButtons.OK, MessageBoxIcon.Error);

                        }
                    }
                }
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                components?.Dispose();
            }
            base.Dispose( disposing );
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
          this.SuspendLayout();
          var buttonSize = new System.Drawing.Size(ControlRendering.ScaleToCurrentDpiX(80), ControlRendering.ScaleToCurrentDpiY(24));
          this.btnCancel = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.ButtonEx(serviceProvider)
          {
            Text = CommonResources.ExpressionEditorFormCancelButtonText,
            Width = buttonSize.Width,
            Height = buttonSize.Height,
            DialogResult = DialogResult.Cancel,
            TabIndex = 1
          };

          btnOk = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.ButtonEx(serviceProvider)
          {
            Text = CommonResources.ExpressionEditorFormOKButtonText,
            Width = buttonSize.Width,
            Height = buttonSize.Height,
            DialogResult = DialogResult.OK,
            TabIndex = 0
          };

          pnlBottomButtons = new System.Windows.Forms.FlowLayoutPanel()
          {
            AutoSize = true,
            Dock = DockStyle.Bottom,
            FlowDirection = FlowDirection.RightToLeft,
            Padding = new Padding(8),
            AccessibleName = "buttonsPanel",
            Controls =
              {
                this.btnCancel,
                this.btnOk
              }
          };

          // 
          // expressionEditor
          // 
          this.expressionEditor = new GrapeCity.ActiveReports.Design.DdrDesigner.Controls.ExpressionEditorControl(serviceProvider);
          this.expressionEditor.Dock = System.Windows.Forms.DockStyle.Fill;
          this.expressionEditor.Expression = "";
          this.expressionEditor.Name = "expressionEditor";
          this.expressionEditor.TabIndex = 0;

          this.ClientSize = new System.Drawing.Size(ControlRendering.ScaleToCurrentDpiX(609), ControlRendering.ScaleToCurrentDpiY(405));
          this.Controls.Add(this.expressionEditor);
          this.Controls.Add(this.pnlBottomButtons);
          this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
          this.Name = "ExpressionForm";
          this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
          this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
          this.Text = CommonResources.ExpressionEditorFormTitle;
          this.ShowInTaskbar = false;
          this.pnlBottomButtons.ResumeLayout(false);
          this.ResumeLayout(false);
        }
      #endregion
      #region Private Fields
      private System.Windows.Forms.FlowLayoutPanel pnlBottomButtons;
        private GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.ButtonEx btnOk;
        private GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.ButtonEx btnCancel;
        private GrapeCity.ActiveReports.Design.DdrDesigner.Controls.ExpressionEditorControl expressionEditor;
        /// <summary>
        /// Supplies services to the button and editor controls and to ControlRendering.
        /// </summary>
        private readonly IServiceProvider serviceProvider;
        /// <summary>
        /// Null for the host-only and parameterless constructors, which turns off the check in
        /// OnClosing.
        /// </summary>
        private readonly ITypeDescriptorContext context;
        private ControlRendering _controlRendering;
        private readonly System.ComponentModel.Container components;
        #endregion
        /// <summary>
        /// Get or set the expression
        /// </summary>
        public String Expression
        {
            get
            {
                return expressionEditor.Expression;
            }
            set
            {
                expressionEditor.Expression = value;
            }
        }
        /// <summary>
        /// Closed the dialog function
        /// </summary>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Closing with Escape gives DialogResult.Cancel on a modal form, so a conversion error
            // in OnClosing does not keep it open.
            if (keyData == Keys.Escape)
                Close();
            return base.ProcessDialogKey(keyData);
        }
        /// <summary>
        /// Get the editor constats.
        /// </summary>
        /// <param name="propertyContext"></param>
        /// <returns></returns>
        private ICollection GetConstants(ITypeDescriptorContext propertyContext)
        {
            // Null means no extra constants. It stays null unless the property's converter
            // supports standard values.
            ICollection result = null;

            var descriptor = propertyContext.PropertyDescriptor;
            if ((descriptor != null) &&
              descriptor.Converter.GetStandardValuesSupported(propertyContext))
            {
                var attr = descriptor.Attributes[typeof(Tools.ExpressionEditorAttribute)] as Tools.ExpressionEditorAttribute;
                // A missing ExpressionEditorAttribute allows filling constants; only FillConstants
                // set to false suppresses them.
                if (attr == null || attr.FillConstants)
                {
                    result = descriptor.Converter.GetStandardValues(propertyContext);
                }
                if (result != null) 
                { 
                    // The same converter turns each standard value into its display string; for
                    // example, an enum converter with values Left and Right yields "Left" and
                    // "Right". This uses the context field, which the constructor assigns before
                    // calling this method.
                    result = result.Cast<object>().Select(x => descriptor.Converter.ConvertToString(this.context, x)).ToArray();
                }
            }

            return result;
        }
    }
}
