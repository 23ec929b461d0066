/*
 * Loading lifecycle states plus device kind flags. Screen, Paper and Export are distinct bits, so
 * Screen | Paper gives 3.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.Viewer.Common
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum LoadState
	{
		NotStarted,
		InProgress,
		Completed,
		Cancelling,
		Cancelled,
		Error
	}

	[Flags]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum DeviceKind
	{
		Screen = 1,
		Paper = 2,
		Export = 4
	}
}
