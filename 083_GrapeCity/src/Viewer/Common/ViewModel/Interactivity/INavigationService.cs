namespace GrapeCity.Viewer.Common.ViewModel.Interactivity
{
	// Written for the build: declared nowhere in the tree. Lets the interactivity pane move the viewer
	// to a bookmark (the sidebar hands in one over the viewer model).
	public interface INavigationService
	{
		bool GoToBookmark(string bookmarkId);
	}
}
