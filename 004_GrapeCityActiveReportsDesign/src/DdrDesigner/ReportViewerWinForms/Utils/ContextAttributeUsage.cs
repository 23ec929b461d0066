using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils
{
    /// <summary>
    /// Values are fixed integers from -1 to 4. Keep them unchanged if they are passed to help
    /// lookup code.
    /// </summary>
    public enum ContextAttributeUsage
    {
        /// <summary>
        /// Specific usage of the help topic identified in this context attribute.
        /// </summary>
        UsageHelpTopic = -1,

        /// <summary>
        /// Filter for F1 Help usage.
        /// </summary>
        UsageFilter = 0,

        /// <summary>
        /// Help lookup keyword, ignore case for name.
        /// </summary>
        UsageLookup = 1,

        /// <summary>
        /// Help lookup key word, ignore case for name, search external help if not found.
        /// </summary>
        UsageLookupF1 = 2,

        /// <summary>
        /// Help lookup keyword case sensitive for name.
        /// </summary>
        UsageLookupCaseSensitive = 3,

        /// <summary>
        /// Help lookup key word, case sensitive for name, search external help if not found.
        /// </summary>
        UsageLookupF1CaseSensitive = 4,
    }
}
