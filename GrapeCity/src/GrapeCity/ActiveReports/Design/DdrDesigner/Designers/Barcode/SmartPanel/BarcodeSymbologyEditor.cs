/*
 * Hosts a single editor, labelled and bound by the caller, and exposes it through SymbologyEditor.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    internal sealed class BarcodeSymbologyEditor : TableLayoutContainer
    {
        private readonly string _labelText;
        private readonly string _propertyName;

        public BarcodeSymbologyEditor(IServiceProvider serviceProvider, object component, string labelText, string propertyName)
            : base(serviceProvider, component, false, 3, 1)
        {
            // CreateControls reads both values, so they are stored before anything else runs.
            _labelText = labelText;
            _propertyName = propertyName;
            InitializeComponent();
            AccessibleName = "SymbologyPanel";
        }

        protected override void CreateControls(object component)
        {
            Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, _labelText, component, _propertyName)
            {
                Indentions = 1
            };
        }

        /// <summary>
        /// Casts the [0,0] slot directly. It yields null while the slot is empty and throws
        /// InvalidCastException if the slot holds anything other than a TypedValueEditor.
        /// </summary>
        public TypedValueEditor SymbologyEditor => (TypedValueEditor)Editors[0, 0];
    }
}
