using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// This enumeration specifies a combination of zero or more device context (DC) creation flags.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum DeviceContextValues : uint
	{
		/// <summary>
		/// Values match the Win32 DCX flags passed to GetDCEx, so each must keep its exact bit;
		/// combine them with bitwise OR.
		/// </summary>
		Window = 0x00000001, // Deprecated, use GetWindowDC instead
		Cache = 0x00000002, // Deprecated
		NoResetAttrs = 0x00000004, // Don't reset on DC
		ClipChildren = 0x00000008, // exclude WS_CLIPCHILDREN
		ClipSiblings = 0x00000010, // exclude WS_CLIPSIBLINGS
		ParentClip = 0x00000020, // always clip to parent
		ExcludeRgn = 0x00000040, // exclude region specified
		IntersectRgn = 0x00000080, // intersect region specified
		ExcludeUpdate = 0x00000100, // exclude invalid bits
		IntersectUpdate = 0x00000200, // intersect invalid bits
		LockWindowUpdate = 0x00000400, // lock the entire window specified
		UseStyle = 0x00010000, // use the window style
		Validate = 0x00200000, // ValidateRgn on release
	}
}
