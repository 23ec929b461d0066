/*
 * Shows a labelled editor for GS1 composite settings, with a TypedValueEditor for the composite
 * type above one for its value. The constructor picks the property names from isPageBarcode, and
 * CreateControls binds each editor to the owner through those names.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using SmartPanelResources = GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.TextEditorHelpers;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    internal sealed class GS1CompositeOptionsEditor : TableLayoutContainer
    {
        private readonly string _typeProperty;
        private readonly string _valueProperty;
        private readonly string _parentPropertyName;

        public GS1CompositeOptionsEditor(IServiceProvider serviceProvider, object owner, bool isPageBarcode)
            : base(serviceProvider, owner, false, 2, 1)
        {
            // Page barcodes expose GS1CompositeType and GS1CompositeValue directly on the owner,
            // with an empty parent name. Other barcodes use Type and Value under the GS1Composite
            // parent property.
            _typeProperty = isPageBarcode ? "GS1CompositeType" : "Type";
            _valueProperty = isPageBarcode ? "GS1CompositeValue" : "Value";
            _parentPropertyName = isPageBarcode ? string.Empty : "GS1Composite";
            this.InitializeComponent();

            this.AccessibleName = "GS1CompositePanel";
        }

        protected override void CreateControls(object owner)
        {
            LabelText = SmartPanelResources.Barcode.GS1CompositeOptions;

            // Row 0 holds the type editor and row 1 the value editor. Both are indented one level,
            // with the label above.
            Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SmartPanelResources.Barcode.GS1CompositeOptionsType, owner, _typeProperty, _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Top,
            };
            Editors[1, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SmartPanelResources.Barcode.GS1CompositeOptionsValue, owner, _valueProperty, _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Top,
            };
        }
    }
}
