using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Viewer.Wpf.View.MultiPage
{
    /// <summary>
    /// Supplies the view and caption for one page in a multi-page view.
    /// </summary>
    public interface IPageModel
    {
        /// <summary>
        /// Gets the page view.
        /// </summary>
        PageView PageView { get; }
        /// <summary>
        /// Gets the caption of the page.
        /// </summary>
        string Caption { get; }
    }
}
