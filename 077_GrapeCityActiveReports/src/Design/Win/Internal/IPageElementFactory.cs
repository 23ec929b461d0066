using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Declares interface for an component that adds report items to the report.
    /// </summary>
    internal interface IPageElementFactory
    {
        /// <summary>
        /// Positions and sizes are given as Length values from the report model, and
        /// CreateCurrentDate takes no width.
        /// </summary>
        TextBox CreateReportName(Length size, Length left, Length top);

        TextBox CreatePageNumbers(Length left, Length top, Length width);

        TextBox CreateCurrentDate(Length left, Length top);
    }
}
