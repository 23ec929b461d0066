/*
 * Action that moves the viewer to a page index and scrolls to an area within that page.
 */
namespace GrapeCity.Viewer.Common.Model.Interactivity
{
    public class BookmarkAction : IAction
    {
        public BookmarkAction(int targetPage, Rect targetArea)
        {
            this.TargetPage = targetPage;
            this.TargetArea = targetArea;
        }

        public int TargetPage { get; private set; }

        public Rect TargetArea { get; private set; }
    }
}
