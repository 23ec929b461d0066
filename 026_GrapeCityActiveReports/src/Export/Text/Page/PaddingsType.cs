using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Export.Text.Page
{
    /// <summary>
    /// Text's friend enum.
    /// </summary>
    public enum PaddingsType
    {
        /// <summary>
        /// Uses symmetrical paddings to calculate content box.
        /// </summary>
        Adjust,

        /// <summary>
        /// Uses zero for paddings to calculate content box.
        /// </summary>
        Remove,

        /// <summary>
        /// Uses paddings to calculate content box.
        /// </summary>
        Keep,
    }
}
