/*
 * Reports the one-based number of a page that has just been rendered.
 */
namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal class PageProgress
    {
        public PageProgress(int pageIndex)
        {
            PageIndex = pageIndex;
        }

        public int PageIndex { get; }
    }
}
