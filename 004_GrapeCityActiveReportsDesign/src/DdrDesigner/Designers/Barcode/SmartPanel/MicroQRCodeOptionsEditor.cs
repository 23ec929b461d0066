/*
 * Builds the smart-panel section for Micro QR Code options and keeps the error level consistent
 * with the chosen version. Four TypedValueEditor controls are bound to the target, named with a
 * "MicroQRCode" prefix for page barcodes or nested under a MicroQRCode parent otherwise. The
 * version and error level editors are held in locals so that a reset action and a ValueChanged
 * handler on the version editor can enable, disable or reset the error level.
 */
using System;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    internal sealed partial class MicroQRCodeOptionsEditor : TableLayoutContainer
    {
        public MicroQRCodeOptionsEditor(IServiceProvider serviceProvider, object target, bool isPageBarcode)
            : base(serviceProvider, target, false, 2, 4)
        {
            _isPageBarcode = isPageBarcode;
            _parentPropertyName = isPageBarcode ? string.Empty : "MicroQRCode";
            InitializeComponent();
            AccessibleName = "MicroQRCodePanel";
        }

        protected override void CreateControls(object target)
        {
            this.LabelText = BarcodeSmartPanel.MicroQRCodeOptions;
            var propNamePrefix = _isPageBarcode ? "MicroQRCode" : string.Empty;
            // Created before it is placed in the grid so the reset action and handler below can
            // capture it; it ends up in cell [1, 1].
            var versionEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.QRCodeOptionsVersion, target, propNamePrefix + "Version", _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Left,
            };
            var errorLevelEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.QRCodeOptionsErrorLevel, target, propNamePrefix + "ErrorLevel", _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Left,
            };
            this.Editors[0, 0] = errorLevelEditor;
            this.Editors[1, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.QRCodeOptionsMask, target, propNamePrefix + "Mask", _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Left,
            };
            this.Editors[1, 1] = versionEditor;
            this.Editors[0, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.QRCodeOptionsEncoding, target, propNamePrefix + "EncodingCodePage", _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Left,
            };

            // Refills the error level list, then sets both the visible text and, through
            // IPresenter.SetValueFromUI, the bound value: "None" when the version text is "M1",
            // otherwise "L".
            var resetValue = new Action(() =>
            {
                (errorLevelEditor.EditControl as TypedValueEditControlFactory.ComboBoxControl).PopulateCombo();
                errorLevelEditor.EditControl.Control.Text = versionEditor.ControlText == "M1" ? "None" : "L";
                object errorLevel = (versionEditor.ControlText == "M1") ? "None" : "L";
                ((IPresenter)errorLevelEditor).SetValueFromUI(errorLevelEditor.EditControl, ref errorLevel, out _);
            });

            // Applies the rule once at creation: an M1 version starts with the error level
            // disabled, without resetting its value.
            if (versionEditor.ControlText == "M1")
            {
                errorLevelEditor.SetEnabled(false);
            }

            // Only the five listed version texts are handled; any other text leaves the error
            // level as it is.
            versionEditor.ValueChanged += (s, e) =>
            {
                switch (versionEditor.ControlText)
                {
                    case "M1":
                        resetValue();
                        errorLevelEditor.SetEnabled(false);
                        break;
                    case "M2":
                    case "M3":
                        errorLevelEditor.SetEnabled(true);
                        // For M2 or M3, a current level of "Q" or "None" is replaced with "L";
                        // other levels are kept.
                        if (errorLevelEditor.ControlText == "Q" || errorLevelEditor.ControlText == "None")
                        {
                            resetValue();
                        }
                        break;
                    case "M4":
                    case "Auto":
                        errorLevelEditor.SetEnabled(true);
                        // For M4 or Auto only "None" is replaced, so "Q" is kept here.
                        if (errorLevelEditor.ControlText == "None")
                        {
                            resetValue();
                        }
                        break;
                }
            };
        }
    }
}
