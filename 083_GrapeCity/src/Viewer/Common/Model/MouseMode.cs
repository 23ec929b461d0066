namespace GrapeCity.Viewer.Common.Model
{
	// Written for the build: declared nowhere in the tree; members from its callers (other names that callers use stand as aliases).
	public enum MouseMode
	{
		Pan,
		CopySelect,
		Snapshot,
		Default = Pan,
		PanMode = Pan,
		DragPan = Pan,
		MouseSelection = Pan,
		CopyMode = CopySelect,
		TextSelection = CopySelect,
		MouseCopySelect = CopySelect,
		SelectionMode = Snapshot,
		ZoomMode = Snapshot,
		MouseSnapshot = Snapshot,
		SelectCopy = CopySelect
	}
}
