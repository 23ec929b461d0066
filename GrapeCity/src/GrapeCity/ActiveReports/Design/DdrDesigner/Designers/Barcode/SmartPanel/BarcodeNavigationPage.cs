/*
 * Builds the navigation step of the barcode smart panel, which holds one
 * DocumentMapLabelAndBookmarkId editor bound to the designer's report item. Apart from the panel
 * name passed to the base, only UserContext marks it as a barcode page.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    /// <summary>
    /// Holds the document map label and bookmark editor; it accepts any report item designer.
    /// </summary>
    internal class BarcodeNavigationPage : ReportItemPageBase
    {
        private DocumentMapLabelAndBookmarkId _documentMapLabelBookmarkId;

        public BarcodeNavigationPage(ReportItemDesigner designer) : base(designer, "Navigation_Panel")
        {
            // The editor is created before the layout transaction opens and is only added to the
            // page inside it.
            _documentMapLabelBookmarkId = new DocumentMapLabelAndBookmarkId(ServiceProvider, ReportItem);

            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Add(_documentMapLabelBookmarkId);
            }
        }

        /// <summary>
        /// Returns the barcode navigation context GUID.
        /// </summary>
        public override Guid UserContext => SmartPanelContexts.BarcodeSPNavigationContext;
    }
}
