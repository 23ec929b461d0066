/*
 * Builds the barcode smart-panel section that edits supplement settings. It places one
 * TypedValueEditor for each property of the given component into the base class's Editors grid.
 * The caller supplies the property names for the supplement value and caption location, while the
 * data field, bar height and spacing names are fixed. Section reports get an extra
 * SupplementDataField editor, which shifts the others to different cells.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    sealed internal class SupplementOptionsEditor : TableLayoutContainer
    {
        /// <summary>
        /// These names are supplied by the caller, so the same panel can be bound to different
        /// value and caption-location properties.
        /// </summary>
        private readonly string _valuePropertyName;
        private readonly string _captionLocationPropertyName;
        /// <summary>
        /// Chooses between the five-editor layout and the four-editor layout in CreateControls.
        /// </summary>
        private readonly bool _isSectionReport;

        public SupplementOptionsEditor(IServiceProvider serviceProvider, object component, string valuePropertyName, string captionLocationPropertyName, bool isSectionReport)
            : base(serviceProvider, component, false, 3, 2)
        {
            _valuePropertyName = valuePropertyName;
            _captionLocationPropertyName = captionLocationPropertyName;
            _isSectionReport = isSectionReport;
            this.InitializeComponent();
            // Every instance gets the same fixed accessible name.
            this.AccessibleName = "SupplementPanel";
        }

        protected override void CreateControls(object component)
        {
            LabelText = " ";

            // The section-report layout fills cells [0,0], [1,0], [0,1], [1,1] and [2,1], leaving
            // [2,0] empty.
            if (_isSectionReport)
            {
                Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                    BarcodeSmartPanel.SupplementDataField, component, "SupplementDataField")
                {
                    Indentions = 1,
                    Dock = DockStyle.Bottom,
                };
                Editors[1, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                     BarcodeSmartPanel.SupplementValue, component, _valuePropertyName)
                {
                    Indentions = 1,
                    Dock = DockStyle.Bottom,
                };
                Editors[0, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                     BarcodeSmartPanel.SupplementCaptionLocation, component, _captionLocationPropertyName)
                {
                    Indentions = 1,
                    Dock = DockStyle.Bottom,
                };
                Editors[1, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                     BarcodeSmartPanel.SupplementBarHeight, component, "SupplementBarHeight")
                {
                    Indentions = 1,
                    Dock = DockStyle.Bottom
                };
                Editors[2, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                     BarcodeSmartPanel.SupplementSpacing, component, "SupplementSpacing")
                {
                    Indentions = 1,
                    Dock = DockStyle.Bottom
                };
            }
            else
            {
                // Without the data-field editor, four editors fill cells [0,0] through [1,1], and
                // the third index row stays unused.
                Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                    BarcodeSmartPanel.SupplementValue, component, _valuePropertyName)
                {
                    Indentions = 1,
                    Dock = DockStyle.Bottom
                };
                Editors[1, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                     BarcodeSmartPanel.SupplementCaptionLocation, component, _captionLocationPropertyName)
                {
                    Indentions = 1,
                    Dock = DockStyle.Bottom
                };
                Editors[0, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                     BarcodeSmartPanel.SupplementBarHeight, component, "SupplementBarHeight")
                {
                    Indentions = 1,
                    Dock = DockStyle.Bottom,
                };
                Editors[1, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                     BarcodeSmartPanel.SupplementSpacing, component, "SupplementSpacing")
                {
                    Indentions = 1,
                    Dock = DockStyle.Bottom,
                };
            }
        }

        protected override bool FitColumns => true;
    }
}
