namespace GrapeCity.Viewer.Common.Model
{
	// Written for the build: declared nowhere in the tree; members from its callers (other names that callers use stand as aliases).
	public enum TouchModeButtonVisibility
	{
		Auto,
		Visible,
		Hidden
	}
}
