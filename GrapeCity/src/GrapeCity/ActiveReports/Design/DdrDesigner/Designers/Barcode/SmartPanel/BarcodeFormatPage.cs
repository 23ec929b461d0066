/*
 * Builds the format step of the barcode smart panel. A format code editor, a padding heading, a
 * padding editor and a rotation editor are added top to bottom in that order. The three editors
 * are kept in fields, but the heading label is not.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    /// <summary>
    /// Holds the format code, padding and rotation editors.
    /// </summary>
    internal sealed class BarcodeFormatPage : BarcodePageBase
    {
        #region Constructors

        internal BarcodeFormatPage(BarcodeDesigner designer)
            : base(designer, "Format_Panel")
        {
            this.InitializeComponent();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Format code and padding edit the style designer, while rotation edits the barcode
        /// component itself.
        /// </summary>
        private void InitializeComponent()
        {
            using (new SuspendLayoutTransaction(this))
            {
                var styleDesigner = Designer.StyleDesigner;
                formatCodeEditor = new TypedValueEditor(
                    ServiceProvider, LayoutStyle.LabelAbove, ChartDataSmartPanel.FormatCode,
                    styleDesigner, styleDesigner.FormatProperty.Name)
                {
                    AccessibleName = "FormatCodePanel"
                };
                var label = new ControlGroupHeadingLabel(ServiceProvider);
                label.Text = TextBoxSmartPanel.PaddingEditorTitle;
                paddingEditor = new PaddingEditControl(ServiceProvider, Designer.StyleDesigner);
                rotationEditor = new TypedValueEditor(ServiceProvider,
                    LayoutStyle.LabelAbove, BarcodeSmartPanel.Rotation, Designer.Component, "Rotation");
                Controls.Add(formatCodeEditor);
                Controls.Add(label);
                Controls.Add(paddingEditor);
                Controls.Add(rotationEditor);
            }
        }

        #endregion Methods

        #region Fields

        /// <summary>
        /// The format code editor finds its property through styleDesigner.FormatProperty.Name,
        /// while the rotation editor names the component property with the literal "Rotation",
        /// which must match that property's name.
        /// </summary>
        private TypedValueEditor formatCodeEditor;
        private TypedValueEditor rotationEditor;
        private PaddingEditControl paddingEditor;

        #endregion Fields

        #region Properties

        public override Guid UserContext => SmartPanelContexts.BarcodeSPFormatContext;

        #endregion Properties
    }
}
