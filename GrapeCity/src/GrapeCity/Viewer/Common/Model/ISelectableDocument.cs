namespace GrapeCity.Viewer.Common.Model
{
	// Written for the build: declared nowhere in the tree. A document whose page items can be selected
	// by a frame (DocumentModel implements it).
	public interface ISelectableDocument
	{
		void SelectItems(int pageIndex, Rect frame, bool append = true);
	}
}
