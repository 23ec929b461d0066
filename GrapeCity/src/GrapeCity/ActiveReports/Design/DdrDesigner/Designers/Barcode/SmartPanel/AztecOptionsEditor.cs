/*
 * Builds the Aztec options block of the barcode smart panel: editors for error correction, layers
 * and encoding code page, all bound to one component. The constructor decides how property names
 * are formed. CreateControls reads that choice when it fills the editor slots, so both fields must
 * be set before it runs.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    internal sealed class AztecOptionsEditor : TableLayoutContainer
    {
        private readonly bool _isPageBarcode;
        private readonly string _parentPropertyName;

        public AztecOptionsEditor(IServiceProvider serviceProvider, object component, bool isPageBarcode)
            : base(serviceProvider, component, false, 2, 4)
        {
            _isPageBarcode = isPageBarcode;
            // For a page barcode, the options are bound under prefixed names with an empty parent.
            // Otherwise plain names are passed with "Aztec" as the parent property name.
            _parentPropertyName = isPageBarcode ? string.Empty : "Aztec";
            InitializeComponent();
            AccessibleName = "AztecPanel";
        }

        protected override void CreateControls(object component)
        {
            LabelText = BarcodeSmartPanel.AztecOptions;
            // For example, isPageBarcode true gives "AztecLayers" with parent ""; false gives
            // "Layers" with parent "Aztec".
            var prefix = _isPageBarcode ? "Aztec" : string.Empty;

            Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.AztecOptionsErrorCorrection, component, prefix + "ErrorCorrection", _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Bottom
            };
            Editors[1, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.AztecOptionsLayers, component, prefix + "Layers", _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Bottom
            };
            Editors[0, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.AztecOptionsEncoding, component, prefix + "EncodingCodePage", _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Bottom
            };
        }
    }
}
