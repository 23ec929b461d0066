/*
 * Option panel for Data Matrix barcodes: eight editors for ECC mode, ECC 200 and ECC 000–140
 * symbol sizes, ECC 200 encoding mode, structured append, structure number, file identifier and
 * encoding code page. The isPageBarcode flag picks how each editor names its property: prefixed
 * names with no parent, or plain names under a DataMatrix parent.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    sealed class DataMatrixOptionsEditor : TableLayoutContainer
    {
        /// <summary>
        /// CreateControls reads this flag to build the prefix, so it has to be set before anything
        /// calls CreateControls.
        /// </summary>
        private readonly bool _isPageBarcode;
        private readonly string _parentPropertyName;

        /// <summary>
        /// The 2 and 4 passed to the base match the Editors index ranges used in CreateControls,
        /// 0–1 for the first index and 0–3 for the second.
        /// </summary>
        public DataMatrixOptionsEditor(IServiceProvider serviceProvider, object component, bool isPageBarcode)
            : base(serviceProvider, component, false, 2, 4)
        {
            _isPageBarcode = isPageBarcode;
            // With isPageBarcode true, the prefix is DataMatrix and the parent is empty, so the
            // first editor binds to DataMatrixEccMode; with false, it binds to EccMode under the
            // DataMatrix parent.
            _parentPropertyName = isPageBarcode ? string.Empty : "DataMatrix";

            InitializeComponent();
            AccessibleName = "DataMatrixPanel";
        }

        protected override void CreateControls(object component)
        {
            LabelText = BarcodeSmartPanel.DataMatrixOptions;
            string prefix = _isPageBarcode ? "DataMatrix" : string.Empty;
            Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.DataMatrixOptionsEccMode, component, prefix + "EccMode", _parentPropertyName) 
                { Indentions = 1, Dock = DockStyle.Bottom };
            Editors[1, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.DataMatrixOptionsEcc200SymbolSize, component, prefix + "Ecc200SymbolSize", _parentPropertyName) 
                { Indentions = 1, Dock = DockStyle.Bottom };
            Editors[0, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.DataMatrixOptionsEcc200EncodingMode, component, prefix + "Ecc200EncodingMode", _parentPropertyName) 
                { Indentions = 1, Dock = DockStyle.Bottom };
            Editors[1, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.DataMatrixOptionsEcc000_140SymbolSize, component, prefix + "Ecc000_140SymbolSize", _parentPropertyName) 
                { Indentions = 1, Dock = DockStyle.Bottom };
            Editors[0, 2] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.DataMatrixOptionsStructuredAppend, component, prefix + "StructuredAppend", _parentPropertyName) 
                { Indentions = 1, Dock = DockStyle.Bottom };
            Editors[1, 2] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.DataMatrixOptionsStructureNumber, component, prefix + "StructureNumber", _parentPropertyName) 
                { Indentions = 1, Dock = DockStyle.Bottom };
            Editors[0, 3] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.DataMatrixOptionsFileIdentifier, component, prefix + "FileIdentifier", _parentPropertyName) 
                { Indentions = 1, Dock = DockStyle.Bottom };
            // The Encoding label edits the EncodingCodePage property, not a property named
            // Encoding.
            Editors[1, 3] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.DataMatrixOptionsEncoding, component, prefix + "EncodingCodePage", _parentPropertyName) 
                { Indentions = 1, Dock = DockStyle.Bottom };
        }
    }
}
