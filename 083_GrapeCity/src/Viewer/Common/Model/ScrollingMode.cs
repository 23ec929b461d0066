namespace GrapeCity.Viewer.Common.Model
{
	// Written for the build: declared nowhere in the tree; members from its callers (other names that callers use stand as aliases).
	public enum ScrollingMode
	{
		Virtualization,
		Paged,
		// The continuous (not paged) scrolling that the designer's and the 007/077 viewers' ScrollingMode default to.
		Continuous = Virtualization
	}
}
