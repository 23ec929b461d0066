using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering
{
    /// <summary>
    /// Provides access to styles and their programs by the name.
    /// </summary>
    public interface IStyleSheetService
    {
        /// <summary>
        /// Gets the style sheet.
        /// </summary>
        StyleSheet StyleSheet { get; }

        /// <summary>
        /// Gets the style program by the name.
        /// </summary>
        /// <param name="styleName">
        /// The name of the style program.
        /// </param>
        /// <returns>
        /// The <see cref="Style"/> that represents the style program.
        /// </returns>
        Style GetStyle(string styleName);

        /// <summary>
        /// Gets the style program by the level.
        /// </summary>
        /// <param name="level">
        /// The level of the style program.
        /// </param>
        /// <returns>
        /// The <see cref="Style"/> that represents the style program.
        /// </returns>
        Style GetStyle(int level);
    }
}
