using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Stub
{
    /// <summary>
    /// Designer for odd report items.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ToolboxItem(false)]
    internal sealed class StubDesigner : ReportItemDesigner
    {
        /// <summary>
        /// Parameterless constructor.
        /// </summary>
        public StubDesigner()
        {
        }

        /// <summary>
        /// Add empty array of styles to prevent VS from showing style hints for Stub designers.
        /// </summary>
        public override Styles[] StyleProperties => StylesArray;
        /// <summary>
        /// Shared empty array, so every stub returns the same instance and there are no style
        /// properties to show.
        /// </summary>
        private static readonly Styles[] StylesArray = new Styles[] { };
    }
}
