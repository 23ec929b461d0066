/*
 * Hosts a visibility editor as a barcode smart-panel page, registered under the "Visibility_Panel"
 * name passed to the base page. The editor works on the report item's Visibility settings through
 * a wrapper.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    internal class BarcodeVisibilityPage : BarcodePageBase
    {
        private VisibilityEditor _visibilityEditor;

        public BarcodeVisibilityPage(BarcodeDesigner designer)
            : base(designer, "Visibility_Panel")
        {
            // The wrapper is given both the Visibility settings and the report item that owns
            // them.
            this._visibilityEditor = new VisibilityEditor((IServiceProvider)this.ServiceProvider, new VisibilityWrapper(this.ReportItem.Visibility, this.ReportItem));
            // The editor is added while layout is suspended, so the page lays itself out once
            // rather than on each change.
            using (new SuspendLayoutTransaction((Control)this, true))
                this.Controls.Add((Control)this._visibilityEditor);
        }

        public override Guid UserContext => SmartPanelContexts.BarcodeSPVisibilityContext;
    }
}
