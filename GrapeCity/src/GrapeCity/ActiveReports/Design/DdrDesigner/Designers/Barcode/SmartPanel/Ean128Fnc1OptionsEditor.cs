/*
 * Option panel for EAN-128 FNC1 barcodes with three editors in one row: resolution, module size
 * and bar adjust. The isPageBarcode flag chooses between prefixed property names with no parent
 * and plain names under a Code128 parent.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    sealed class Ean128Fnc1OptionsEditor : TableLayoutContainer
    {
        private readonly string _dpiProperty;
        private readonly string _moduleSizeProperty;
        private readonly string _barAdjustProperty;
        private readonly string _parentPropertyName;

        public Ean128Fnc1OptionsEditor(IServiceProvider serviceProvider, object component, bool isPageBarcode)
            : base(serviceProvider, component, false, 3, 1)
        {
            // For example, true gives Ean128Fnc1Dpi with an empty parent name, and false gives Dpi
            // under the Code128 parent; the other two properties follow the same pattern.
            _dpiProperty = isPageBarcode ? "Ean128Fnc1Dpi" : "Dpi";
            _moduleSizeProperty = isPageBarcode ? "Ean128Fnc1ModuleSize" : "ModuleSize";
            _barAdjustProperty = isPageBarcode ? "Ean128Fnc1BarAdjust" : "BarAdjust";
            _parentPropertyName = isPageBarcode ? string.Empty : "Code128";

            InitializeComponent();
            AccessibleName = "Ean128Fnc1Panel";
        }

        protected override void CreateControls(object component)
        {
            LabelText = BarcodeSmartPanel.Ean128Fnc1Options;

            // The Resolution label edits the DPI property.
            Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.Resolution, 
                component, _dpiProperty, _parentPropertyName) 
                { Indentions = 1, Dock = DockStyle.Bottom };
            Editors[1, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.Ean128Fnc1OptionsModuleSize, 
                component, _moduleSizeProperty, _parentPropertyName) 
                { Indentions = 1, Dock = DockStyle.Bottom };
            Editors[2, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.Ean128Fnc1OptionsBarAdjust, 
                component, _barAdjustProperty, _parentPropertyName) 
                { Indentions = 1, Dock = DockStyle.Bottom };
        }
    }
}
