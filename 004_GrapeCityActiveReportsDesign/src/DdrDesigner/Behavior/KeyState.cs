/*
 * Modifier flags using drag key-state bits: Shift 4, Control 8 and Alt 32.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	[Flags]
	internal enum KeyState
	{
		None = 0,
		Shift = 4,
		Control = 8,
		Alt = 32
	}
}
