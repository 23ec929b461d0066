/*
 * Shows a modal dialog that holds an ExpressionEditor above OK and Cancel buttons. Each
 * constructor sets up the editor from a different source: a type descriptor context, a designer
 * host with optional constants and node filter, a data set, or nothing. When the dialog is closed
 * with OK and an IExpressionEvaluatorService is available, the text is checked by converting it
 * through the property's converter, and the close is stopped if that conversion throws.
 * ExpressionInfoUITypeEditor turns a property value into text, edits it in this dialog and
 * converts the result back. The two FixedLayout types expose DataSetName and Grouping for building
 * a DesignFixedLayout and open a page's properties command to edit it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    using Container = System.ComponentModel.Container;
    /// <summary>
    /// Represents the dialog form to edit text expression
    /// </summary>
    internal class ExpressionForm : Form
    {
        #region Controls

        private FlowLayoutPanel pnlBottomButtons;
        private ButtonEx btnOk;
        private ButtonEx btnCancel;
        private ExpressionEditor expressionEditor;

        #endregion

        private readonly IServiceProvider serviceProvider;
        private readonly ITypeDescriptorContext context;
        private ControlRendering _controlRendering;
        private readonly Container components;

        /// <summary>
        /// The instance is created on first use from serviceProvider. InitializeComponent uses it
        /// for DPI scaling, so every constructor must assign serviceProvider before calling
        /// InitializeComponent.
        /// </summary>
        private ControlRendering ControlRendering => _controlRendering ?? (_controlRendering = new ControlRendering(this.serviceProvider, null));

        /// <summary>
        /// Initialize the form.
        /// </summary>
        public ExpressionForm(ITypeDescriptorContext context, IServiceProvider serviceProvider)
        {
            this.context = context;
            // This must happen before InitializeComponent, because the buttons, the editor and the
            // DPI scaling all read serviceProvider. Unlike the other constructors, this one does
            // not set Font.
            this.serviceProvider = serviceProvider;
            InitializeComponent();
            expressionEditor.Initialize(context);
            // Lets the form receive key events before the focused child control does.
            KeyPreview = true;
        }

        /// <summary>
        /// Initialize the form.
        /// </summary>
        public ExpressionForm(IDesignerHost designerHost)
        {
            serviceProvider = designerHost;
            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;
            expressionEditor.Initialize(designerHost, null, null);
            KeyPreview = true;
        }

        /// <summary>
        /// Initialize the form.
        /// </summary>
        public ExpressionForm(IDesignerHost designerHost, ICollection properties)
        {
            serviceProvider = designerHost;
            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;
            expressionEditor.Initialize(designerHost, properties, null);
            KeyPreview = true;
        }

        /// <summary>
        /// Initialize the form.
        /// </summary>
        public ExpressionForm(IDesignerHost designerHost, ITypeDescriptorContext context)
        {
            this.context = context;
            serviceProvider = designerHost;
            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;
            // When the property has no ExpressionNodeFilterAttribute, nodeFilter is null and a
            // null node list is passed to the editor.
            var nodeFilter = context.PropertyDescriptor.Attributes[typeof(ExpressionNodeFilterAttribute)] as ExpressionNodeFilterAttribute;
            expressionEditor.Initialize(designerHost, GetConstants(context), nodeFilter?.Nodes);
            // For parameter values and report parameters, the MapPoint node is removed from the
            // editor's node tree.
            if (context.Instance is DesignParameterValue || context.Instance is DesignReportParameter)
            {
                expressionEditor.RemoveNode(nameof(MapPoint));
            }
            KeyPreview = true;
        }

        internal ExpressionForm()
        {
            // No host is supplied here, so a new DesignerHost2 acts as the service provider for
            // the buttons, the editor and the scaling.
            serviceProvider = new DesignerHost2();
            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;
            expressionEditor.Initialize();
            KeyPreview = true;
        }

        internal ExpressionForm(IDataSet dataSet)
        {
            serviceProvider = new DesignerHost2();
            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;
            expressionEditor.Initialize(dataSet);
            KeyPreview = true;
        }

        /// <summary>
        /// Raises the <see cref="Form.Closing" /> event.
        /// </summary>
        /// <param name="e">A CancelEventArgs that contains the event data.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Forms built without a context never validate on closing.
            if (context != null)
            {
                // only for ddr-designer
                if (ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) is IExpressionEvaluatorService)
                {
                    try
                    {
                        // The converted result is thrown away. The call is used only to find out
                        // whether the text converts, and a missing converter skips the check.
                        context.PropertyDescriptor.Converter?.ConvertFromString(context, Expression);
                    }
                    catch (Exception ex)
                    {
                        // A failure while closing with Cancel is ignored. On OK, the close is
                        // cancelled and the error is shown, so the user can correct the text in
                        // the dialog that is still open.
                        if (DialogResult == DialogResult.OK)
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
        /// Releases the unmanaged resources used by the <see cref="Form" />, including its child controls,
        /// and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            var size = new Size(ControlRendering.ScaleToCurrentDpiX(80), ControlRendering.ScaleToCurrentDpiY(24));
            btnCancel = new ButtonEx(serviceProvider, null)
            {
                Text = CommonResources.ExpressionEditorFormCancelButtonText,
                Width = size.Width,
                Height = size.Height,
                DialogResult = DialogResult.Cancel,
                TabIndex = 1
            };
            btnOk = new ButtonEx(serviceProvider, null)
            {
                Text = CommonResources.ExpressionEditorFormOKButtonText,
                Width = size.Width,
                Height = size.Height,
                DialogResult = DialogResult.OK,
                TabIndex = 0
            };
            pnlBottomButtons = new FlowLayoutPanel
            {
                AutoSize = true,
                Dock = DockStyle.Bottom,
                FlowDirection = FlowDirection.RightToLeft,
                Padding = new Padding(8),
                AccessibleName = "buttonsPanel",
                Controls =
                {
                    btnCancel,
                    btnOk,
                },
            };
            expressionEditor = new ExpressionEditor(serviceProvider)
            {
                Dock = DockStyle.Fill,
                Expression = "",
                Name = "expressionEditor",
                TabIndex = 0
            };
            ClientSize = new Size(ControlRendering.ScaleToCurrentDpiX(609), ControlRendering.ScaleToCurrentDpiY(405));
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

        #endregion

        /// <summary>
        /// Gets or sets the value of the Expression property.
        /// </summary>
        public string Expression
        {
            // Callers set this before showing the dialog and read it afterwards, because the text
            // lives only in the editor.
            get { return expressionEditor.Expression; }
            set { expressionEditor.Expression = value; }
        }

        [UIPermission(SecurityAction.LinkDemand, Window = UIPermissionWindow.AllWindows)]
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Escape closes the form at once, and the key is then still passed on to the base
            // handler.
            if (keyData == Keys.Escape)
            {
                this.Close();
            }

            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Returns null when there is no property descriptor, when the converter offers no standard
        /// values, or when the ExpressionEditorAttribute has FillConstants set to false. Otherwise
        /// it returns each standard value as a string. For example, a converter whose standard
        /// values are Left and Right yields an array holding "Left" and "Right".
        /// </summary>
        private ICollection GetConstants(ITypeDescriptorContext context)
        {
            ICollection enumValues = null;
            var propDescriptor = context.PropertyDescriptor;
            if (propDescriptor != null && propDescriptor.Converter.GetStandardValuesSupported(context))
            {
                // A missing attribute counts the same as FillConstants being true.
                if (!(propDescriptor.Attributes[typeof(ExpressionEditorAttribute)] is ExpressionEditorAttribute exAttibute) || exAttibute.FillConstants)
                {
                    enumValues = propDescriptor.Converter.GetStandardValues(context);
                }

                if (enumValues != null)
                {
                    // Each value is converted to text with the same converter and context, so the
                    // editor lists the same strings the property grid would show.
                    enumValues = enumValues.Cast<object>().Select(enumValue => propDescriptor.Converter.ConvertToString(context, enumValue)).ToArray();
                }
            }

            return enumValues;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ExpressionInfoUITypeEditor : ActionDropDownTypeEditor
    {
        protected override System.Collections.Generic.IEnumerable<TypeEditorAction> GetActions(
            ITypeDescriptorContext context, IServiceProvider provider)
        {
            // Offers a single action, labelled with the ValueExpression resource, that opens the
            // expression dialog.
            return new[]
            {
                new SimpleTypeEditorAction(CommonResources.ValueExpression,ShowExpressionForm),
            };
        }

        private object ShowExpressionForm(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var cvt = context.PropertyDescriptor.Converter;
            // Without a converter the value cannot be turned into text, so it is returned
            // unchanged.
            if (cvt == null)
            {
                return value;
            }

            ExpressionForm expressionForm;
            // Report items and their children use the context-based constructor. Every other
            // instance gets the designer-host constructor, which supplies constants and the node
            // filter.
            if (context.Instance != null &&
                (context.Instance is ReportItem || context.Instance is IReportItemChild))
            {
                expressionForm = new ExpressionForm(context, provider);
            }
            else
            {
                expressionForm = new ExpressionForm(DesignerServiceHelper.GetService<IDesignerHost>(context), context);
            }

            // A null value starts the editor with empty text.
            var oldValue = value == null ? string.Empty : cvt.ConvertToString(context, value);
            expressionForm.Expression = oldValue;

            var uiService = DesignerServiceHelper.GetService<IUIService>(context);
            // Without an IUIService the dialog is never shown and the value stays as it was.
            if (uiService == null)
            {
                return value;
            }
            // Cancel, including a close by Escape that ends as Cancel, leaves the value unchanged.
            if (uiService.ShowDialog(expressionForm) == DialogResult.Cancel)
            {
               return value;
            }

            var newExpression = expressionForm.Expression ?? string.Empty;
            // If the text is unchanged and IsDefaultValue accepts the original, that original
            // object is returned instead of a new one. If the text is unchanged but the value is
            // not a default, the value is still converted again below.
            if (newExpression.Equals(oldValue) && IsDefaultValue(value))
            {
                return value;
            }
            // The edited text goes back through the same converter, which yields the property's
            // value type.
            return cvt.ConvertFromString(context, expressionForm.Expression);

        }
    }

    /// <summary>
    /// Represents a special converter to create an instance with default datasets and grouping.
    /// </summary>
    internal sealed class FixedLayoutRootConverter : BaseExpandableConverter
    {
        /// <summary>
        /// Represents a data set name property name.
        /// </summary>
        private const string DataSetName = "DataSetName";
        /// <summary>
        /// Represents a grouping property name.
        /// </summary>
        private const string Grouping = "Grouping";

        /// <inheritdoc/>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Conversion from other types is turned off, so the grid cannot set the value by
            // typing text.
            return false;
        }

        /// <inheritdoc/>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return false;
        }

        /// <inheritdoc/>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // The grid shows blank text for the value and only lists its expanded sub-properties.
            return string.Empty;
        }

        /// <inheritdoc/>
        public override PropertyDescriptorCollection GetProperties(
            ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // Only DataSetName and Grouping are exposed as sub-properties.
            return GetProperties(context, value, attributes, new[] { DataSetName, Grouping });
        }

        /// <inheritdoc/>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // The direct casts throw if the grid passes values of other types for these keys.
            var dataSetName = (string)propertyValues[DataSetName];
            var grouping = (PageReportModel.Grouping)propertyValues[Grouping];

            // The owner is context.Instance only when that instance is an IComponent; otherwise
            // null is passed.
            return new DesignFixedLayout(context.Instance as IComponent, dataSetName, grouping);
        }
    }

    /// <summary>
    /// Represents a FixedLayout UI Type Editor.
    /// </summary>
    internal sealed class FixedLayoutUITypeEditor : UITypeEditor
    {
        /// <inheritdoc/>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal style makes the property grid show an ellipsis button that calls EditValue.
            return UITypeEditorEditStyle.Modal;
        }

        /// <inheritdoc/>
        public override object EditValue(ITypeDescriptorContext context,
            IServiceProvider provider, object value)
        {
            // For any instance that is not a page descriptor, editing falls back to the base
            // UITypeEditor.
            if (context.Instance == null || !(context.Instance is Designers.FixedPage.PageDescriptor))
            {
                return base.EditValue(context, provider, value);
            }

            var pageDescriptor = context.Instance as Designers.FixedPage.PageDescriptor;

            // Runs the Properties command on the parent's property item provider, passing a
            // single-element int array that holds zero, and ignores the out collection.
            PropertyItemProvider.Create(pageDescriptor.Parent).ExecuteCommand(ReportDesignerCommands.Properties, new int[1], out ICollection _);

            // The value is read only after the command has run, so whatever FixedLayout the page
            // descriptor holds at that point becomes the edited value.
            return pageDescriptor.FixedLayout;
        }
    }
}
