using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using System.Windows.Forms;
using CoreRdl = GrapeCity.ActiveReports.Rdl;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Main class that generate explorer tree information.
    /// </summary>
    internal partial class ReportExplorer2 : Win.Internal.ReportExplorerBase
    {
        /// <remarks>
        /// This may be needed for consistency with old delegate model of the explorer tree.
        /// That is nodes order must match exactly RootTag order.
        /// </remarks>
        internal enum RootTag : int
        {
            /// <summary>
            /// The values run from 0 to 8 with no gaps, and tree nodes must follow this order.
            /// Inserting a kind in the middle shifts every later value, so node creation and any
            /// stored value of this enum must be updated with it.
            /// </summary>
            Structure = 0, // DdrDefinition Structure
            Outline = 1, // Outline mode (document map) in Viewer.
            DataSources = 2, // DataSources
            SharedDataSets = 3, // SharedDataSets
            Parameters = 4, // Parameters
            Slicers = 5,
            Images = 6, // EmbededImages
            StyleSheets = 7, // EmbeddedStyleSheets
            /// <summary>
            /// This is the last kind. Appending a new kind after it keeps all existing values
            /// unchanged.
            /// </summary>
            CommonValues = 8
        }
    }
}
