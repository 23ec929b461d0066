using System.Windows.Controls;
using System.Windows;

namespace GrapeCity.ActiveReports.Viewer.Wpf.View.MultiPage
{
    /// <remarks>
    /// When you modify this enum, change ViewMode enum in spreadsheet viewer and WebViewer MultiPage.
    /// </remarks>
    public enum ViewMode
    {
        /// <summary>
        /// The report is fixed at the given zoom factor. Horizontal and vertical scroll bars are available if the report is larger than the window.
        /// </summary>
        Fixed,
        /// <summary>
        /// The report is automatically sized to the width of the window.
        /// </summary>
        ScaleToFit,
        /// <summary>
        /// Multiple pages are displayed in rows. A page is wrapped to the next row when there is not enough space for the page displayed at the given zoom factor.
        /// Auto-hide vertical scroll bar, if all pages can fit in the view port after the scroll bar is hidden.
        /// If at least one single page cannot fit the view port, even after the scroll bar is hidden, the vertical scroll bar is shown.
        /// </summary>
        Wrap,
    }
}
