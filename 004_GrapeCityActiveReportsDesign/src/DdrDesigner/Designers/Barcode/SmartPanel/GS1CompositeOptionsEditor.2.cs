/*
 * Builds a designer panel for GS1 composite barcode options with two stacked editors, one for the
 * composite type and one for its value, each labelled above, indented one level and docked to the
 * bottom. The constructor chooses the property names that CreateControls later binds: with
 * useObjectPath the editors bind prefixed properties directly on the component, otherwise Type and
 * Value under the GS1Composite parent property.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    internal sealed partial class GS1CompositeOptionsEditor : TableLayoutContainer
    {
        public GS1CompositeOptionsEditor(IServiceProvider serviceProvider, object component, bool useObjectPath)
            : base(serviceProvider, component, false, 2, 1)
        {
            // For example, useObjectPath true gives GS1CompositeType with an empty parent name,
            // while false gives Type under GS1Composite.
            _typeProperty = useObjectPath ? "GS1CompositeType" : "Type";
            _valueProperty = useObjectPath ? "GS1CompositeValue" : "Value";
            _parentPropertyName = useObjectPath ? string.Empty : "GS1Composite";
            InitializeComponent();
            AccessibleName = "GS1CompositePanel";
        }

        protected override void CreateControls(object component)
        {
            LabelText = BarcodeSmartPanel.GS1CompositeOptions;
            Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.GS1CompositeOptionsType, component, _typeProperty, _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Bottom
            };
            Editors[1, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.GS1CompositeOptionsValue, component, _valueProperty, _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Bottom
            };
        }
    }
}
