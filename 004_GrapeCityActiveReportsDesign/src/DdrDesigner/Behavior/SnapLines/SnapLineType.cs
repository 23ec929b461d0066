/*
 * Snap line flags with one bit each, so kinds combine; the bound sides take the low four bits and
 * Container uses 0x80.
 */
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines
{
	[Flags]
	internal enum SnapLineType
	{
		None = 0,
		BoundLeft = 0x01,
		BoundRight = 0x02,
		BoundTop = 0x04,
		BoundBottom = 0x08,
		Control = 0x10,
		Container = 0x80,
	}
}
