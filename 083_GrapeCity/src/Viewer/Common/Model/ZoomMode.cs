namespace GrapeCity.Viewer.Common.Model
{
	// Written for the build: declared nowhere in the tree; members from its callers (other names that callers use stand as aliases).
	public enum ZoomMode
	{
		Free,
		FitPage,
		FitWidth,
		FitGrid,
		// The WPF viewer's zoom view shows no page in this mode.
		Custom,
		FullPage = FitPage,
		FitToWindow = FitPage,
		PageWidth = FitWidth,
		ActualSize = Free,
		Manual = Free,
		Other = Free,
		// The names the 040 WPF views use.
		None = Free,
		Percent = Free,
		Value = Free,
		FromCode = Free,
		WholePage = FitPage
	}
}
