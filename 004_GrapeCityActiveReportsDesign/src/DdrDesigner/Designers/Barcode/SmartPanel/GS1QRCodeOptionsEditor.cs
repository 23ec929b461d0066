/*
 * Builds the smart-panel section for GS1 QR Code options: a 2 by 2 grid of four TypedValueEditor
 * controls bound by property name to the target. The constructor picks the naming scheme from
 * whether the target is a page barcode, and CreateControls applies it to every editor.
 */
using System;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    internal sealed partial class GS1QRCodeOptionsEditor : TableLayoutContainer
    {
        public GS1QRCodeOptionsEditor(IServiceProvider serviceProvider, object target, bool isPageBarcode)
            : base(serviceProvider, target, false, 2, 2)
        {
            _isPageBarcode = isPageBarcode;
            // Non-page targets hold these options under a QRCode property, which becomes the
            // editors' parent; page targets keep them flat with no parent.
            _parentPropertyName = isPageBarcode ? string.Empty : "QRCode";
            InitializeComponent();
            AccessibleName = "GS1QRCodePanel";
        }

        protected override void CreateControls(object target)
        {
            this.LabelText = BarcodeSmartPanel.GS1QRCodeOptions;
            // For example, a page barcode gives "QRCodeErrorLevel" with an empty parent; otherwise
            // the name is "ErrorLevel" under "QRCode". The same prefix is added to all four names,
            // including EncodingCodePage.
            var propNamePrefix = _isPageBarcode ? "QRCode" : string.Empty;
            this.Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.QRCodeOptionsErrorLevel, target, propNamePrefix + "ErrorLevel", _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Left,
            };
            this.Editors[1, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.QRCodeOptionsMask, target, propNamePrefix + "Mask", _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Left,
            };
            this.Editors[0, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.QRCodeOptionsEncoding, target, propNamePrefix + "EncodingCodePage", _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Left,
            };
            this.Editors[1, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.QRCodeOptionsVersion, target, propNamePrefix + "Version", _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Left,
            };
        }
    }
}
