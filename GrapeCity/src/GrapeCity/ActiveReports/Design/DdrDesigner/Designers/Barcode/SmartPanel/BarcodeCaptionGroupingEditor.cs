/*
 * Shows a single caption grouping editor, bound to a property and label chosen by the caller. It
 * also offers a static check of which barcode styles have caption grouping.
 */
using System;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    internal sealed class BarcodeCaptionGroupingEditor : TableLayoutContainer
    {
        private readonly string _labelText;
        private readonly string _propertyName;

        public BarcodeCaptionGroupingEditor(IServiceProvider serviceProvider, object component, string labelText, string propertyName)
            : base(serviceProvider, component, false, 1, 1)
        {
            _labelText = labelText;
            _propertyName = propertyName;
            InitializeComponent();
        }

        protected override void CreateControls(object component)
        {
            LabelText = BarcodeSmartPanel.CaptionGrouping;
            // Fills the only slot with NoLabel layout and one indention, passing the stored label
            // text and property name unchanged.
            Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, _labelText, component, _propertyName)
            {
                Indentions = 1
            };
        }

        /// <summary>
        /// Returns true only for styles present in _stylesWithCaptionGrouping, because
        /// Array.IndexOf returns -1 when a value is absent. For example, EAN_13 sits at index 4, so
        /// it gives true; any unlisted style gives false.
        /// </summary>
        public static bool HasCaptionGrouping(BarCodeStyle barCodeStyle)
            => Array.IndexOf(_stylesWithCaptionGrouping, barCodeStyle) >= 0;

        /// <summary>
        /// Twelve UPC, EAN and RSS styles. Adding a style here is all it takes for
        /// HasCaptionGrouping to accept it.
        /// </summary>
        private static readonly BarCodeStyle[] _stylesWithCaptionGrouping =
        {
            BarCodeStyle.UPC_A,
            BarCodeStyle.UPC_E0,
            BarCodeStyle.UPC_E1,
            BarCodeStyle.EAN_8,
            BarCodeStyle.EAN_13,
            BarCodeStyle.RSS14,
            BarCodeStyle.RSS14Stacked,
            BarCodeStyle.RSS14StackedOmnidirectional,
            BarCodeStyle.RSS14Truncated,
            BarCodeStyle.RSSExpanded,
            BarCodeStyle.RSSExpandedStacked,
            BarCodeStyle.RSSLimited
        };
    }
}
