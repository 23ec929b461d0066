/*
 * Shows a modal dialog for editing an expression string in an embedded expression editor, with OK
 * and Cancel buttons below it. The constructor stores the designer host as the service provider
 * before it builds the controls, because the editor and both buttons are created with it. Callers
 * set and read Expression, which goes straight to the editor. When the dialog closes with OK, the
 * text is checked by converting it with the property's converter, and a failure keeps the dialog
 * open.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    public class DVExpressionForm : Form
    {
        private Panel pnlBottomButtons;
        private ButtonEx btnOk;
        private ButtonEx btnCancel;
        private ExpressionEditor expressionEditor;

        private readonly IServiceProvider serviceProvider;
        private readonly ITypeDescriptorContext context;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private readonly Container components;

        internal DVExpressionForm(IDesignerHost desHost, ITypeDescriptorContext ctx)
        {
            context = ctx;
            // This must be assigned before InitializeComponent, which passes serviceProvider to
            // the editor and both buttons; otherwise they would be created with null.
            serviceProvider = desHost;

            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;
            // This runs after InitializeComponent because expressionEditor is created there. The
            // editor receives the same context and host as the form.
            expressionEditor.InitializeDvChartEditor(ctx, desHost);
            // KeyPreview lets the form receive key events before the focused child control does.
            KeyPreview = true;
        }

        /// <summary>
        /// This validates the expression through the property's converter before the dialog closes.
        /// A failure blocks closing only when the result is OK; Cancel and Escape always close.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (context != null)
            {
                // The check runs only when an expression evaluator service can be reached from the
                // context. Without one, any text is accepted.
                if (ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) is IExpressionEvaluatorService)
                {
                    try
                    {
                        // A property with no converter skips the check, so any text is accepted.
                        if (context.PropertyDescriptor.Converter != null)
                        {
                            // The converted value is thrown away. This call only checks whether
                            // the conversion would throw.
                            context.PropertyDescriptor.Converter.ConvertFromString(context, Expression);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (DialogResult == DialogResult.OK)
                        {
                            e.Cancel = true;
                            MessageBox.Show(this, ex.Message, CommonResources.ErrorString, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        }
                    }
                }
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Setting DialogResult on the buttons makes a click set the form's DialogResult and close
        /// the form. OnClosing reads that value to decide whether a failed check blocks closing.
        /// </summary>
        private void InitializeComponent()
        {
            expressionEditor = new ExpressionEditor(serviceProvider);
            pnlBottomButtons = new PanelEx();
            btnCancel = new ButtonEx(serviceProvider, null);
            btnOk = new ButtonEx(serviceProvider, null);
            pnlBottomButtons.SuspendLayout();
            SuspendLayout();

            // 
            // expressionEditor
            // 
            expressionEditor.Dock = DockStyle.Fill;
            expressionEditor.Expression = "";
            expressionEditor.Location = new Point(0, 0);
            expressionEditor.Name = "expressionEditor";
            expressionEditor.Size = new Size(608, 405);
            expressionEditor.TabIndex = 0;
            // 
            // pnlBottomButtons
            // 
            pnlBottomButtons.Controls.Add(btnCancel);
            pnlBottomButtons.Controls.Add(btnOk);
            pnlBottomButtons.Dock = DockStyle.Bottom;
            pnlBottomButtons.Location = new Point(0, 405);
            pnlBottomButtons.Name = "pnlBottomButtons";
            pnlBottomButtons.Size = new Size(608, 40);
            pnlBottomButtons.TabIndex = 1;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(520, 10);
            btnCancel.Name = "btnCancel";
            btnCancel.TabIndex = 1;
            btnCancel.Text = CommonResources.ExpressionEditorFormCancelButtonText;
            // 
            // btnOk
            // 
            btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Location = new Point(440, 10);
            btnOk.Name = "btnOk";
            btnOk.TabIndex = 0;
            btnOk.Text = CommonResources.ExpressionEditorFormOKButtonText;
            // 
            // DVExpressionForm
            // 
            AutoScaleBaseSize = new Size(5, 13);
            ClientSize = new Size(609, 405);
            Controls.Add(expressionEditor);
            Controls.Add(pnlBottomButtons);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "ExpressionForm";
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.CenterParent;
            Text = CommonResources.ExpressionEditorFormTitle;
            ShowInTaskbar = false;
            pnlBottomButtons.ResumeLayout(false);
            ResumeLayout(false);
        }


        public string Expression
        {
            // The form keeps no copy of the text. It reads and writes the editor directly, so
            // after closing this returns whatever the editor held.
            get { return expressionEditor.Expression; }
            set { expressionEditor.Expression = value; }
        }

        [UIPermission(SecurityAction.LinkDemand, Window = UIPermissionWindow.AllWindows)]
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Closing here runs the same OnClosing validation. Escape leaves DialogResult as it
            // was, so it closes without an error prompt unless OK was already set.
            if (keyData == Keys.Escape)
            {
                Close();
            }

            // Every key, including Escape after Close, still goes to the base handler, so the
            // standard dialog-key handling is kept.
            return base.ProcessDialogKey(keyData);
        }
    }
}
