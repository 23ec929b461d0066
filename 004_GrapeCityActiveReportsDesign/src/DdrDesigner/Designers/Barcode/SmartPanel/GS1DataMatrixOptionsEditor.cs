/*
 * Builds the smart-panel section for GS1 Data Matrix barcode options: a two-column grid of seven
 * TypedValueEditor controls, each bound by property name to the target object. The constructor
 * records whether the target is a page barcode and, from that, how the bound property names are
 * formed. CreateControls then sets the section label and fills the grid cells. Every editor puts
 * its label above its control, is indented one level and docks left.
 */
using System;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    internal sealed partial class GS1DataMatrixOptionsEditor : TableLayoutContainer
    {
        public GS1DataMatrixOptionsEditor(IServiceProvider serviceProvider, object target, bool isPageBarcode)
            : base(serviceProvider, target, false, 2, 4)
        {
            _isPageBarcode = isPageBarcode;
            // Page barcodes expose these options as flat properties on the target, so no parent
            // property is named; other targets reach them through their DataMatrix property.
            _parentPropertyName = isPageBarcode ? string.Empty : "DataMatrix";
            InitializeComponent();
            AccessibleName = "GS1DataMatrixPanel";
        }

        protected override void CreateControls(object target)
        {
            this.LabelText = Resources.BarcodeSmartPanel.GS1DataMatrixOptions;
            // Works with the parent name from the constructor. For a page barcode the ECC mode
            // editor binds to "DataMatrixEccMode" with an empty parent; otherwise it binds to
            // "EccMode" under the parent "DataMatrix". In each case exactly one of prefix and
            // parent is empty.
            var propNamePrefix = _isPageBarcode ? "DataMatrix" : string.Empty;
            // The first index runs 0 to 1 and the second 0 to 3, matching the 2 and 4 passed to
            // the base constructor, and the cells are filled in pairs.
            this.Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.BarcodeSmartPanel.DataMatrixOptionsEccMode, target, propNamePrefix + "EccMode", _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Left,
            };
            this.Editors[1, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.BarcodeSmartPanel.DataMatrixOptionsEcc200SymbolSize, target, propNamePrefix + "Ecc200SymbolSize", _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Left,
            };
            this.Editors[0, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.BarcodeSmartPanel.DataMatrixOptionsEcc200EncodingMode, target, propNamePrefix + "Ecc200EncodingMode", _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Left,
            };
            this.Editors[1, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.BarcodeSmartPanel.DataMatrixOptionsStructuredAppend, target, propNamePrefix + "StructuredAppend", _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Left,
            };
            this.Editors[0, 2] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.BarcodeSmartPanel.DataMatrixOptionsStructureNumber, target, propNamePrefix + "StructureNumber", _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Left,
            };
            this.Editors[1, 2] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.BarcodeSmartPanel.DataMatrixOptionsFileIdentifier, target, propNamePrefix + "FileIdentifier", _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Left,
            };
            // The encoding option binds to the EncodingCodePage property and takes the first cell
            // of the last row alone.
            this.Editors[0, 3] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.BarcodeSmartPanel.DataMatrixOptionsEncoding, target, propNamePrefix + "EncodingCodePage", _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Left,
            };
        }
    }
}
