/*
 * Font style bit flags; Regular is 0, so Bold | Italic gives 3 and Underline | Strikeout gives 12.
 */
#nullable disable
using System;

namespace GrapeCity.ActiveReports.Document.Drawing;

[Flags]
public enum FontStyle
{
	Regular = 0x0,
	Bold = 0x1,
	Italic = 0x2,
	Underline = 0x4,
	Strikeout = 0x8
}
