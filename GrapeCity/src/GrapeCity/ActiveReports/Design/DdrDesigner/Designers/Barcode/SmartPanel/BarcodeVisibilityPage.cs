/*
 * Smart panel page holding a single visibility editor bound to the report item's Visibility
 * through a VisibilityWrapper. It reports the barcode visibility context as its UserContext.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    class BarcodeVisibilityPage : BarcodePageBase
    {
        #region Control declaration

        private VisibilityEditor _visibilityEditor;

        #endregion

        public BarcodeVisibilityPage(BarcodeDesigner designer) : base(designer, "Visibility_Panel")
        {
            // The wrapper gets both the Visibility object and its owning report item; the editor
            // is created and added once, here, and nothing on this page updates it afterwards.
            _visibilityEditor = new VisibilityEditor(ServiceProvider, new VisibilityWrapper(ReportItem.Visibility, ReportItem));

            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Add(_visibilityEditor);
            }
        }

        public override Guid UserContext
        {
            get { return SmartPanelContexts.BarcodeSPVisibilityContext; }
        }
    }
}
