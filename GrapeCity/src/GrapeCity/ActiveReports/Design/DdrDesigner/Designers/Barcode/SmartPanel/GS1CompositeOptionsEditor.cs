/*
 * Option panel for GS1 composite barcodes with two editors in one row: composite type and
 * composite value. The isPageBarcode flag chooses between prefixed property names with no parent
 * and plain names under a GS1Composite parent.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    sealed class GS1CompositeOptionsEditor : TableLayoutContainer
    {
        private readonly string _typeProperty;
        private readonly string _valueProperty;
        private readonly string _parentPropertyName;

        public GS1CompositeOptionsEditor(IServiceProvider serviceProvider, object component, bool isPageBarcode)
            : base(serviceProvider, component, false, 2, 1)
        {
            // For example, true binds to GS1CompositeType and GS1CompositeValue directly, and
            // false binds to Type and Value under the GS1Composite parent.
            _typeProperty = isPageBarcode ? "GS1CompositeType" : "Type";
            _valueProperty = isPageBarcode ? "GS1CompositeValue" : "Value";
            _parentPropertyName = isPageBarcode ? string.Empty : "GS1Composite";

            InitializeComponent();
            AccessibleName = "GS1CompositePanel";
        }

        protected override void CreateControls(object component)
        {
            LabelText = BarcodeSmartPanel.GS1CompositeOptions;

            Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.GS1CompositeOptionsType, 
                component, _typeProperty, _parentPropertyName) 
                {Indentions = 1, Dock = DockStyle.Bottom};
            Editors[1, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.GS1CompositeOptionsValue, 
                component, _valueProperty, _parentPropertyName) 
                {Indentions = 1, Dock = DockStyle.Bottom};
        }
    }
}
