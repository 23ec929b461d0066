/*
 * Shows the BarHeight, NarrowBarWidth and NWRatio editors of a barcode, each bound by a literal
 * property name on the given component.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    internal sealed class BarcodeSettingsEditor : TableLayoutContainer
    {
        public BarcodeSettingsEditor(IServiceProvider serviceProvider, object component)
            : base(serviceProvider, component, true, 3, 1)
        {
        }

        /// <summary>
        /// Fills slots [0,0], [1,0] and [2,0], so the first index runs 0 to 2 against the 3 passed
        /// to the base constructor. Each editor has its label above, one indention and bottom
        /// docking.
        /// </summary>
        protected override void CreateControls(object component)
        {
            Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.BarHeight, component, "BarHeight")
            {
                Indentions = 1,
                Dock = DockStyle.Bottom
            };
            Editors[1, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.NarrowBarWidth, component, "NarrowBarWidth")
            {
                Indentions = 1,
                Dock = DockStyle.Bottom
            };
            Editors[2, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.NWRatio, component, "NWRatio")
            {
                Indentions = 1,
                Dock = DockStyle.Bottom
            };
        }
    }
}
