namespace GrapeCity.Viewer.Common.Model
{
	// Written for the build: declared nowhere in the tree. A document that hands out its pages with
	// their items (for search, highlight, printing and the bitmap cache).
	public interface IPageDocument
	{
		DocumentModel.IPage GetPage(int pageIndex);

		int? PageCount { get; }
	}
}
