/*
 * Designer for a report item with no style properties; the static constructor creates one shared
 * empty array, which StyleProperties returns.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Stub
{
    [System.ComponentModel.ToolboxItem(false)]
    public sealed class StubDesigner : ReportItemDesigner
    {
        public StubDesigner()
        {
        }

        static StubDesigner()
        {
            // Zero-length, so nothing lists any style properties to edit.
            StylesArray = new Styles[0];
        }

        public override Styles[] StyleProperties
        {
            get
            {
                return StylesArray;
            }
        }
    }
}
