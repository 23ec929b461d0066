/*
 * Shows one editor under the Checksum heading, bound to the property and label the caller passes
 * in.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    internal sealed class BarcodeChecksumEditor : TableLayoutContainer
    {
        private readonly string _labelText;
        private readonly string _propertyName;

        public BarcodeChecksumEditor(IServiceProvider serviceProvider, object component, string labelText, string propertyName)
            : base(serviceProvider, component, false, 1, 1)
        {
            _labelText = labelText;
            _propertyName = propertyName;
            InitializeComponent();
        }

        /// <summary>
        /// The single [0,0] slot uses the stored label text and property name as given, with
        /// NoLabel layout and one indention.
        /// </summary>
        protected override void CreateControls(object component)
        {
            LabelText = BarcodeSmartPanel.Checksum;
            Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, _labelText, component, _propertyName)
            {
                Indentions = 1
            };
        }
    }
}
