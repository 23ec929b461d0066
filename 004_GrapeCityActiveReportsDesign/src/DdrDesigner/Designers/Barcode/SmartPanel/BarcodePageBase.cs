/*
 * Shared base for barcode smart-panel pages that forwards the designer and panel name to
 * ReportItemPageBase; the shorter constructor passes true for the stack layout flag.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Styles;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    internal class BarcodePageBase : ReportItemPageBase
    {
        protected BarcodePageBase(BarcodeDesigner designer, string panelName)
            : this(designer, true, panelName)
        {
        }

        protected BarcodePageBase(BarcodeDesigner designer, bool useStackLayoutManager, string panelName) : base(designer, useStackLayoutManager, panelName)
        {
        }

        /// <summary>
        /// Yields null rather than throwing when base.Designer is not a BarcodeDesigner, because of
        /// the as cast.
        /// </summary>
        protected BarcodeDesigner Designer => base.Designer as BarcodeDesigner;
    }
}
