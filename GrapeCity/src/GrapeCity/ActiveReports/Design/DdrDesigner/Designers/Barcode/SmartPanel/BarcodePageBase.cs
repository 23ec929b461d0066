/*
 * Base for barcode smart panel pages: it gives typed access to the BarcodeDesigner and passes
 * isSinglePanel true by default.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    internal class BarcodePageBase : ReportItemPageBase
    {
        protected BarcodePageBase(BarcodeDesigner designer, string helpTopic)
            : this(designer, true, helpTopic)
        {
        }

        protected BarcodePageBase(BarcodeDesigner designer, bool isSinglePanel, string helpTopic)
            : base(designer, isSinglePanel, helpTopic)
        {
        }

        /// <summary>
        /// Hides the base property. The as cast yields null instead of throwing when the base
        /// designer is not a BarcodeDesigner.
        /// </summary>
        protected new BarcodeDesigner Designer => base.Designer as BarcodeDesigner;
    }
}
