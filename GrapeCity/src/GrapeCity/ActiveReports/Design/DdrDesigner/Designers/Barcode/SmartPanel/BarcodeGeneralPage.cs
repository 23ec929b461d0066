/*
 * Builds the General page of the barcode smart panel: a name and tooltip editor, the value and
 * invalid-text editors, a caption heading, and the caption location and text alignment editors.
 * All controls are created and added inside one SuspendLayoutTransaction. The page reports its own
 * context GUID through UserContext.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    internal class BarcodeGeneralPage : ReportItemPageBase
    {
        /// <summary>
        /// Kept as a field, unlike the other editors, which are locals handed straight to Controls.
        /// </summary>
        private readonly ReportItemNameAndToolTipEditor _reportItemNameAndToolTipEditor;

        public BarcodeGeneralPage(BarcodeDesigner designer) : base(designer, "General_Panel")
        {
            _reportItemNameAndToolTipEditor = new ReportItemNameAndToolTipEditor(ServiceProvider, ReportItem);

            // Every control is built and added inside this block, so all six Add calls happen
            // before the transaction is disposed.
            using (new SuspendLayoutTransaction(this, true))
            {
                var styleDesigner = Designer.StyleDesigner;
                var barcodeValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.BarcodeValue, Designer.Component, "Value");
                var invalidTextEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.InvalidBarcodeText, Designer.Component, "InvalidBarcodeText");

                var captionHeaderLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = BarcodeSmartPanel.Caption };
                var captionLocationEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.CaptionLocation, Designer.Component, "CaptionLocation") { Indentions = 1 };

                // Text alignment is bound to the style designer rather than the barcode component.
                // Its property name is read from TextAlignProperty.Name instead of a literal.
                var textAlignEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.TextAlignment, styleDesigner, styleDesigner.TextAlignProperty.Name) { Indentions = 1 };

                Controls.Add(_reportItemNameAndToolTipEditor);
                Controls.Add(barcodeValueEditor);
                Controls.Add(invalidTextEditor);
                Controls.Add(captionHeaderLabel);
                Controls.Add(captionLocationEditor);
                Controls.Add(textAlignEditor);
            }
        }

        public override Guid UserContext => SmartPanelContexts.BarcodeSPGeneralContext;
    }
}
