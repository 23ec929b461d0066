/*
 * Gives stub report items a designer that offers no style properties: a static constructor sets
 * StylesArray to an empty array, and StyleProperties returns that array.
 */
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemSP;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Stub
{
    /// <summary>
    /// Designed related with Stub.
    /// </summary>
    [ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class StubDesigner : DdrDesigner.Designers.ReportItemDesigner
    {
        static StubDesigner()
        {
            // An empty array rather than null, so StyleProperties yields zero styles.
            StylesArray = new Styles[0];
        }

        public StubDesigner()
        {
        }

        public override Styles[] StyleProperties
        {
            get { return StylesArray; }
        }
    }
}
