namespace GrapeCity.Viewer.Common.Model
{
	// Written for the build: declared nowhere in the tree; members from its callers (other names that callers use stand as aliases).
	public enum ZoomMode
	{
		Free,
		FitPage,
		FitWidth,
		FitGrid,
		FullPage = FitPage,
		FitToWindow = FitPage,
		PageWidth = FitWidth,
		ActualSize = Free,
		Manual = Free,
		Other = Free
	}
}
